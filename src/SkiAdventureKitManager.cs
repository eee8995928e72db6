/*
 * Builds the ski course kit by kit: LoadKit picks a difficulty from the current score, counts down
 * to the next wind zone and returns either a wind kit or a normal one, then hangs a recycled flag
 * gate on each of the kit's locators. UnLoadKit takes those flags back before the base unload, and
 * ResetWindSettings zeroes the countdown so the next load draws a fresh interval.
 */
using UnityEngine;

public class SkiAdventureKitManager : KitManager
{
    [Space(10)]
    [Header("Ski Adventure Specific")]
    [SerializeField]
    SkiAdventureWindManager windManager;

    [Header("Wind Zones")]
    [SerializeField]
    [SingleLineClamp("", 0, 50)]
    private RangeOfIntegers easyWindZoneFrequency;
    [SerializeField]
    [SingleLineClamp("", 0, 50)]
    private RangeOfIntegers mediumWindZoneFrequency;
    [SerializeField]
    [SingleLineClamp("", 0, 50)]
    private RangeOfIntegers hardWindZoneFrequency;

    [SerializeField]
    private GameObject[] easyWindKits;
    [SerializeField]
    private GameObject[] mediumWindKits;
    [SerializeField]
    private GameObject[] hardWindKits;

    /// <summary>
    /// Counts loads until the next wind kit; a wind kit comes out on the load that brings it to
    /// exactly 0.
    /// </summary>
    private int kitsUntilWindZone;

    [Header("Prefabs")]
    [SerializeField]
    private SkiAdventureFlags flagsPrefab = null;

    private KitDifficulty currentDifficulty;
    private KitDifficulty lastDifficulty;
    private RecycleStack recycleStack = new RecycleStack();

    // This hides KitManager.OnDisable, so it unloads the kits itself, which also brings the flags back.
    private void OnDisable()
    {
        UnloadAllKits();
        recycleStack.Empty();
    }

    public void ResetWindSettings()
    {
        // Zero makes the next LoadKit drop to -1 and draw a new interval.
        kitsUntilWindZone = 0;
        windManager.SetState(SkiAdventureWindManager.WindState.Dead);
        currentDifficulty = KitDifficulty.VeryEasy;
        windManager.CurrentDifficulty = KitDifficulty.VeryEasy;
    }

    public override Kit LoadKit()
    {
        // If the score fits no range, the previous difficulty stays.
        if ( easyRange.IsWithinInclusive(Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore)) )
        {
            currentDifficulty = KitDifficulty.Easy;
        }
        else if (mediumRange.IsWithinInclusive(Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore)))
        {
            currentDifficulty = KitDifficulty.Medium;
        }
        else if (hardRange.IsWithinInclusive(Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore)))
        {
            currentDifficulty = KitDifficulty.Hard;
        }

        kitsUntilWindZone--;

        // Trace: after a reset the count falls to -1 and a draw of 3 gives a normal kit; the next
        // loads see 2, 1 and then 0, which yields a wind kit. A draw of 0 gives one at once.
        if (kitsUntilWindZone < 0 || currentDifficulty != lastDifficulty)
        {
            switch (currentDifficulty)
            {
                // Easy leaves the wind manager's difficulty as it was.
                case KitDifficulty.Easy:
                    kitsUntilWindZone = easyWindZoneFrequency.Rand();
                    break;
                case KitDifficulty.Medium:
                    kitsUntilWindZone = mediumWindZoneFrequency.Rand();
                    windManager.CurrentDifficulty = KitDifficulty.Medium;
                    break;
                case KitDifficulty.Hard:
                    kitsUntilWindZone = hardWindZoneFrequency.Rand();
                    windManager.CurrentDifficulty = KitDifficulty.Hard;
                    break;
            }
        }

        lastDifficulty = currentDifficulty;

        Kit kit;

        if (kitsUntilWindZone == 0)
        {
            kit = GetWindKit();
        }
        else
        {
            kit = base.LoadKit();
        }

        // Every kit loaded here must be a SkiAdventureKit, as the cast result is used without a
        // check.
        SkiAdventureFlagLocator[] flagLocators = (kit as SkiAdventureKit).flagLocators;

        if (flagLocators != null)
        {
            for (int i = 0; i < flagLocators.Length; ++i)
            {
                // Each flag object is taken from recycleStack and parented under its locator by
                // Init.
                GameObject flag = recycleStack.RetrieveOrCreate(flagsPrefab.gameObject, true);
                flag.GetComponent<SkiAdventureFlags>().Init(flagLocators[i].distance, flagLocators[i].transform);
            }
        }

        return kit;
    }

    private Kit GetWindKit()
    {
        int Score = Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore);

        if (easyRange.IsWithinInclusive(Score))
        {
            // Where the easy and medium ranges overlap, a coin flip picks a medium wind kit about
            // half the time.
            if (Random.value > 0.5f && mediumRange.IsWithinInclusive(Score))
            {
                return Instantiate(mediumWindKits[Random.Range(0, mediumWindKits.Length)]).GetComponent<Kit>();
            }
            else
            {
                return Instantiate(easyWindKits[Random.Range(0, easyWindKits.Length)]).GetComponent<Kit>();
            }
        }
        else if (mediumRange.IsWithinInclusive(Score))
        {
            if (Random.value > 0.5f && hardRange.IsWithinInclusive(Score))
            {
                return Instantiate(hardWindKits[Random.Range(0, hardWindKits.Length)]).GetComponent<Kit>();
            }
            else
            {
                return Instantiate(mediumWindKits[Random.Range(0, mediumWindKits.Length)]).GetComponent<Kit>();
            }
        }
        else
        {
            // Outside the easy and medium ranges, a score below easy's minimum gets the start kit
            // and any other score gets a hard wind kit.
            if(Score < easyRange.Min)
            {
                return Instantiate(startKitPrefab).GetComponent<Kit>();
            }
            else
            {
                return Instantiate(hardWindKits[Random.Range(0, hardWindKits.Length)]).GetComponent<Kit>();
            }
        }
    }

    public override void UnLoadKit(Kit _kit)
    {
        SkiAdventureFlagLocator[] flagLocators = (_kit as SkiAdventureKit).flagLocators;

        if (flagLocators != null)
        {
            for (int i = 0; i < flagLocators.Length; ++i)
            {
                // The flag is taken to be the locator's first child, as placed by Init in LoadKit.
                GameObject flag = flagLocators[i].transform.GetChild(0).gameObject;
                // Flags are moved under the manager and recycled before base.UnLoadKit, so they
                // are detached from the kit before the base unload handles it.
                flag.transform.SetParent(this.transform, false);
                flag.GetComponent<SkiAdventureFlags>().ResetTrigger();
                recycleStack.Recycle(flag);
            }
        }

        base.UnLoadKit(_kit);
    }
}
