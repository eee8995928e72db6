/*
 * Lets a child object recycle the coin label it belongs to.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuildingHUDCoinCollectedNotifier : MonoBehaviour
{
    UIBuildingHUDCoinCollected coinCollected;

    void Awake()
    {
        // GetComponentInParent also searches this object itself.
        coinCollected = GetComponentInParent<UIBuildingHUDCoinCollected>();
    }

    public void Recycle()
    {
		coinCollected.Recycle();
	}
}
