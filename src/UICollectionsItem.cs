/*
 * Drives one cosmetic slot in the equip list. Init binds the slot to a cosmetic id and sets the
 * lock, new badge, rarity ribbon, highlight and sprite. OnSelect marks an unseen unlocked cosmetic
 * as seen, then hands the id to the collections screen's SelectItem.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICollectionsItem : MonoBehaviour
{
    // -- Public/Inspector Variables -- //
    [Header("UI References")]
    [SerializeField] private Button unlockedButton;
    [SerializeField] private Image cosmeticImg;
    [SerializeField] private GameObject lockedObject;
    [SerializeField] private GameObject newObject;
    [SerializeField] private GameObject highlight;
    [SerializeField] private GameObject[] rarityObjects;

    // Debug
    [Header("Debug")]
    [SerializeField] private Text debugIDText;

    // -- Private Variables -- //
    // Costume Objects
    private CosmeticSystem.CosmeticItemParams cosmeticItem;
    private CosmeticSystem.CosmeticItemStats cosmeticItemStats;

    // -- Controller Functions -- //
    public void Init(string _id, string _characterID)
    {
        cosmeticItemStats = CosmeticSystem.GetCosmeticItemStats(_id);
        // Params come from the stats when they exist, otherwise from a lookup by id; a missing
        // stats entry is what shows the lock.
        cosmeticItem = cosmeticItemStats != null ? cosmeticItemStats.Params : CosmeticSystem.GetCosmeticItemParams(_id);

        lockedObject.SetActive(cosmeticItemStats == null);
        bool showNew = cosmeticItemStats != null && cosmeticItemStats.viewState == CosmeticSystem.CosmeticItemStats.CosmeticItemViewState.UnlockedButNotSeen;
        newObject.SetActive(showNew);

        debugIDText.text = cosmeticItem.id;

        // Enable proper ribbon
        for (int i = 0; i < rarityObjects.Length; i++)
        {
            rarityObjects[i].SetActive(i == (int)cosmeticItem.rarity);
        }

        // Highlight the selected item is necessary 
        CharacterStats characterStats = CharacterManager.GetCharacterStats(_characterID);
        // Highlights this slot when it matches the character's equipped costume; a character
        // without stats compares against an empty id.
        ToggleHighlight(characterStats != null ? characterStats.currentCostumeID : string.Empty);

        // Set the image
        cosmeticImg.sprite = ManagersMaster.UIMaster.GetSprite(cosmeticItem.spriteName);
    }

    public void OnSelect()
    {
        // Only the first selection after unlock changes the view state and hides the badge.
        if (cosmeticItemStats != null && cosmeticItemStats.viewState == CosmeticSystem.CosmeticItemStats.CosmeticItemViewState.UnlockedButNotSeen)
        {
            cosmeticItemStats.viewState = CosmeticSystem.CosmeticItemStats.CosmeticItemViewState.Unlocked;
            newObject.SetActive(false);
        }

        ManagersMaster.UIMaster.UICollections.SelectItem(cosmeticItem.id);
        ManagersMaster.FTUEManager.CompleteFTUEScreenIfNecessary();
    }

    public void ToggleHighlight(string _cosmeticID)
    {
        // Exact string match, so only the slot whose id equals the equipped or selected id stays
        // highlighted.
        highlight.SetActive(cosmeticItem.id == _cosmeticID);
    }
}
