/*
 * Checks that subtracting more of a currency than is held returns false and leaves the amount
 * alone, while subtracting exactly the held amount succeeds and empties it.
 */
using Xunit;

/// <summary>The token counter that repairs, chests and the store spend from.</summary>
public class InventoryTests
{
    [Fact]
    public void SubtractRefusesMoreThanIsHeldAndKeepsTheAmount()
    {
        Inventory.Collection<Inventory.CurrencyTypes> currencies = new Inventory.Collection<Inventory.CurrencyTypes>();
        int changes = 0;
        currencies.AmountChangedEvent += (_type, _new, _old) => changes++;
        currencies.Add(Inventory.CurrencyTypes.Tokens, 50);

        Assert.False(currencies.Subtract(Inventory.CurrencyTypes.Tokens, 60));
        Assert.Equal(50, currencies.Get(Inventory.CurrencyTypes.Tokens));
        Assert.True(currencies.Subtract(Inventory.CurrencyTypes.Tokens, 50));
        Assert.Equal(0, currencies.Get(Inventory.CurrencyTypes.Tokens));
        // Two changes are the Add and the successful Subtract, so the refused Subtract must raise
        // no AmountChangedEvent.
        Assert.Equal(2, changes);
    }
}
