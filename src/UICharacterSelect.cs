/*
 * Picks the active character. Each button is interactable only if its id is not the current
 * character, is unlocked, and is not hospitalized. The buttons are rechecked on enable and after
 * every successful SetID.
 */
using UnityEngine;

public class UICharacterSelect : MonoBehaviour
{
    [SerializeField] UICharacterSelectButton[] charSelectButtons;

    void OnEnable()
    {
        RefreshButtons();
    }

    public void SetID(string _id)
    {
        // Null or empty ids are ignored, and the buttons are not refreshed.
        if (string.IsNullOrEmpty(_id))
        {
            return;
        }
        CharacterManager.CurrentCharacterID = _id;
        RefreshButtons();
    }

    void RefreshButtons()
    {
        for (int i = 0; i < charSelectButtons.Length; i++)
        {
            charSelectButtons[i].Button.interactable = (
                charSelectButtons[i].id != CharacterManager.CurrentCharacterID
                && CharacterManager.IsCharacterUnlocked(charSelectButtons[i].id)
                && !CharacterManager.GetCharacterStats(charSelectButtons[i].id).Hospitalized);
        }
    }
}
