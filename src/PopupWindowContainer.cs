using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Represents a repeatable pop-up window, managed by the PopupWindowUI class.
/// All PopupWindowContainer instances in the scene should be siblings.
/// </summary>
public class PopupWindowContainer : MonoBehaviour
{
	// NOTE: ORDER OF ENUMS IS IMPORTANT -- ANY ADDITIONS SHOULD BE ADDED TO THE END

	public enum PopupIDs
	{
		/// <summary>
		/// Values are stored by number in scenes and prefabs, so renumbering an existing entry
		/// silently remaps every saved reference.
		/// </summary>
		None = 0, // ignored by PopupWindowUI

		Default = 1,
		Default_FTUE = 2, // Default in FTUE mode
        Default_FTUE_2 = 15, //Default in FTUE mode alternate colour
        Default_FTUE_3 = 16, //Default in FTUE mode alternate colour
        Default_FTUE_4 = 17, //Default in FTUE mode alternate colour
        Default_FTUE_5 = 18, //Default in FTUE mode alternate colour
        Default_FTUE_6 = 19, //Default in FTUE mode alternate colour
        Default_FTUE_7 = 20, //Default in FTUE mode alternate colour
        Default_FTUE_8 = 21, //Default in FTUE mode alternate colour

        AreYouEnjoyingPopup = 22,
        RateUsPopup = 23,

        DoubleCOins = 24,
        SpeedUpHealing = 25,

        /// <summary>
        /// These keep their original numbers; reusing 3 to 9 for a new popup would attach it to
        /// anything still serialized with the old value.
        /// </summary>
        NOT_USED_TopText = 3,
        NOT_USED_Left_SlideIn = 4,
		NOT_USED_Right_SlideIn = 5,
		NOT_USED_Left_Mid_SlideIn = 6,
		NOT_USED_Right_Mid_SlideIn = 7,
		NOT_USED_Left_Bot_SlideIn = 8,
		NOT_USED_Right_Bot_SlideIn = 9,
        Repaired_Screen = 10,
        GameTutorial_FTUE_Plane = 11,
        Default_Options = 12,
        GenericSingleButton = 13,
        GenericDoubleButton = 14,

        GameTutorial_FTUE_Snow=26,
        GameTutorial_FTUE_Pyramid=27,
        GameTutorial_FTUE_Space=28,

        Popup_FPP = 29, //Full page popup.. Only one button
        Popup_LoadingAd = 30,
    }

	 [Header("Main")]
	 public PopupWindowContainer.PopupIDs popupId;
     public GameObject cancelButton;

	 [Header("Title")]
	 public Text titleText;

     [Header("Message + (optional) Image")]
	 public Text messageText;
     /// <summary>
     /// Set from code rather than the inspector; UpdateText copies it into messageText.
     /// </summary>
     [HideInInspector] public string messageString; 
     public Image largeImage;

	 [Header("Buttons")]
	 public Text confirmButtonText;
     public Text cancelButtonText;

    /// <summary>
    /// An empty or null messageString leaves whatever text messageText already shows.
    /// </summary>
    public void UpdateText()
    {
        if (!string.IsNullOrEmpty(messageString))
            messageText.text = messageString;
    }
}
