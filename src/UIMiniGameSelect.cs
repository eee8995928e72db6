/*
 * Each time the screen is enabled, sets every minigame entry to its unlocked or locked object. An
 * entry counts as open if its map is unlocked or its non-consumable purchase is owned, and exactly
 * one of the pair stays active.
 */
using UnityEngine;

public class UIMiniGameSelect : MonoBehaviour
{
	[System.Serializable]
	public struct MapLockDependancy
	{
		public MapType dependancy;
		public string iAPKey;
		public GameObject unlockedObject;
		public GameObject lockedObject;
	}

	[SerializeField]
	private MapLockDependancy[] mapLockDependancies;

    private void OnEnable()
	{
		RefreshButtons();
		AudioController.Play("UI_Select");
	}

	public void RefreshButtons()
	{
		for (int i = 0; i < mapLockDependancies.Length; ++i)
		{
			MapLockDependancy dependancy = mapLockDependancies[i];

			bool hasPurchased = false;
			// An empty key skips the purchase lookup.
			if (!string.IsNullOrEmpty(dependancy.iAPKey))
			{
				hasPurchased = IAPManager.Instance.HasPurchasedNonConsumable(dependancy.iAPKey);
			}

            bool isUnlocked = ManagersMaster.WorldSpaceMaster.MapManager.IsMapUnlocked(dependancy.dependancy);

            dependancy.unlockedObject.SetActive(isUnlocked || hasPurchased);
			dependancy.lockedObject.SetActive(!isUnlocked && !hasPurchased);
		}
	}
}
