/*
 * Collects the UI components assigned in the inspector and exposes each through a read-only
 * property, so other code reaches them through this object. Init starts a subset of them in a
 * fixed order and then builds the name-to-sprite lookup that GetSprite serves. canvasRectTransform
 * is the only public field, and notification HUDs read it to turn viewport points into canvas
 * positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMaster : MonoBehaviour
{
    #region Inspector variables
    /// <summary>
    /// BuildingNotification scales viewport coordinates by this rect's sizeDelta and subtracts half
    /// of it, so a viewport point of 0.5, 0.5 maps to a local position of 0, 0.
    /// </summary>
    public RectTransform canvasRectTransform;
 
    [SerializeField]
    private PanelManager panelManager;
 
    [SerializeField]
    private UIMap uiMap = null;
 
    [SerializeField]
    private HUDManager hUDManager = null;

    [SerializeField]
    private UIMiniGameStart uiMiniGameStart = null;

    [SerializeField]
    private UICharacterSelect uiCharacterSelect = null;
 
    [SerializeField]
    private UITravel uiTravel = null;

    [SerializeField]
    private UIScreenFlash screenFlash = null;

    [SerializeField]
    private UICurrency uiCurrency = null;

    [SerializeField]
    private UIVignette uiVignette = null;

    [SerializeField]
    private UI_Unlock uiUnlock = null;

    [SerializeField]
    private UIStore uiStore = null;

    [SerializeField]
    private UIAchievementUnlocked uiAchievementUnlocked = null;

    [SerializeField]
    private UIWarningObject uIWarningObject = null;

	[SerializeField]
	private UIEOR uiEOR = null;

	[SerializeField]
	private UIHospital uiHospital = null;

    [SerializeField]
    private UICollections uiCollections = null;

    [SerializeField]
    private PopupWindowUI uiWindowPopup = null;

    [SerializeField]
    private UIGameTutorials uIGameTutorials = null;

    [SerializeField]
    private UIFreeCharacter uiFreeCharacter = null;

    /// <summary>
    /// Source of the sprite lookup; names must be unique, because a later sprite with the same name
    /// is logged and skipped.
    /// </summary>
    [Header("Sprites")]
    [SerializeField]
    private Sprite[] sprites;
    #endregion


    #region Public properties
    public PanelManager PanelManager
    {
        get
        {
            return this.panelManager;
        }
    }

    public UIMap UIMap
    {
        get
        {
            return uiMap;
        }
    }

    public HUDManager HUDManager
    {
        get
        {
            return hUDManager;
        }
    }

    public UIMiniGameStart UIMiniGameStart
    {
        get
        {
            return uiMiniGameStart;
        }
    }

    public UICharacterSelect UICharacterSelect
    {
        get
        {
            return uiCharacterSelect;
        }
    }

    public UITravel UITravel
    {
        get
        {
            return uiTravel;
        }
    }

    public UIScreenFlash ScreenFlash
    {
        get
        {
            return screenFlash;
        }
    }

    public UICurrency UICurrency
    {
        get
        {
            return uiCurrency;
        }
    }

    public UIVignette UIVignette
    {
        get
        {
            return uiVignette;
        }
    }

    public UI_Unlock UIUnlock
    {
        get
        {
            return uiUnlock;
        }
    }

    public UIStore UIStore
    {
        get
        {
            return uiStore;
        }
    }

    public UIAchievementUnlocked UIAchievementUnlocked
    {
        get
        {
            return uiAchievementUnlocked;
        }
    }

    public UIWarningObject UIWarningObject
    {
        get
        {
            return uIWarningObject;
        }
    }

	public UIEOR UIEOR
	{
		get
		{
			return uiEOR;
		}
	}

	public UIHospital UIHospital
	{
		get
		{
			return uiHospital;
		}
	}

    public UICollections UICollections
    {
        get
        {
            return uiCollections;
        }
    }

    public PopupWindowUI UIWindowPopup
    {
        get { return uiWindowPopup; }
    }

    public UIGameTutorials UIGameTutorials
    {
        get { return uIGameTutorials; }
    }

    public UIFreeCharacter UIFreeCharacter
    {
        get { return uiFreeCharacter; }
    }
    #endregion

    #region Private variables
	// Dictionary storing sprites to be retrieved later by name
	private Dictionary<string, Sprite> spriteDatabase = new Dictionary<string, Sprite>();
	#endregion

    #region Public methods

	/// <summary>
	/// Initialises only the popup window, panel manager, map, vignette, warning, collections,
	/// hospital and store, in that order. The sprite lookup is built last, so GetSprite called
	/// before Init finds nothing and returns null.
	/// </summary>
	public void Init()
    {
        this.UIWindowPopup.Init();
        this.PanelManager.Init();
        this.UIMap.Init();
        this.uiVignette.Init();
        this.UIWarningObject.Init();
        this.UICollections.Init();
        this.UIHospital.Init();
        this.UIStore.Init();
        this.InitSpriteDatabase();
    }
    #endregion

    #region Private methods

    private void InitSpriteDatabase()
	{
		for(int i = 0; i < sprites.Length; i++)
		{
			// The first sprite with a given name wins; later duplicates are reported as errors and
			// ignored.
			if(spriteDatabase.ContainsKey(sprites[i].name))
			{
				Debug.LogError("Sprite found with duplicate name "+sprites[i].name);
			}
			else
			{
				spriteDatabase.Add (sprites[i].name, sprites[i]);
			}
		}
	}
	
	/// <summary>
	/// Returns the sprite registered under _name, or logs a warning and returns null; a null name
	/// makes the dictionary lookup throw.
	/// </summary>
	public Sprite GetSprite(string _name)
	{
		if(spriteDatabase.ContainsKey(_name))
		{
			return spriteDatabase[_name];
		}

        Debug.LogWarning("No sprite found in perkSpriteDatabase with name " + _name);
        return null;
	}
    #endregion
}
