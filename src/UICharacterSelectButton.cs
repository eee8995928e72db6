/*
 * One character-select button: it shows its raw id as its label and passes that id to the select
 * panel when pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharacterSelectButton : MonoBehaviour
{
    public string id;

    private Button button;

    public Button Button
    {
        get
        {
            if (button == null)
            {
                // Fetched on first access, so the property works even before Awake.
                button = GetComponent<Button>();
            }
            return button;
        }
    }

    void Awake()
    {
        GetComponentInChildren<Text>().text = id;
    }

    public void SetCharacterID()
    {
        ManagersMaster.UIMaster.UICharacterSelect.SetID(id);
    }
}
