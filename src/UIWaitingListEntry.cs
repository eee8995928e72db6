/*
 * Fills one waiting-list row: the translated name from the character id, and a character model
 * created under characterParent, moved to the UI layer with its shadow hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWaitingListEntry : MonoBehaviour
{
  [SerializeField]
  private Text nameText = null;

  [SerializeField]
  private Transform characterParent = null;

  public void Init(string a_characterId)
  {
    //Set the name of the character
    nameText.text = LocManager.Translate(a_characterId, true);

    //Create the UI friendly character.
    GameObject character = CharacterManager.CreateCharacter(a_characterId, characterParent);
    // Set recursively, so every child object is also on the UI layer.
    character.SetLayerRecursive("UI");
    CharacterLocators locators = character.GetComponent<CharacterLocators>();
    locators.Init();

    // Looked up after locators.Init(); if there is no shadow locator, nothing is hidden.
    Transform shadow = locators.GetLocator(NodeLocator.Shadow);
    if (shadow)
    {
      shadow.gameObject.SetActive(false);
    }
  }
}
