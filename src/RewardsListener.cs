/*
 * Passes each received reward or purchase to the matching event's subscribers, and does nothing
 * when there are none.
 */
using System;

public class RewardsListener
{
	public event Action<UpsightReward> OnReward;
	public event Action<UpsightPurchase> OnPurchase;

	public void OnReceive(UpsightReward reward)
	{
		if (OnReward != null)
			OnReward(reward);
	}

	public void OnReceive(UpsightPurchase purchase)
	{
		if (OnPurchase != null)
			OnPurchase(purchase);
	}
}
