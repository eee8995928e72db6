/*
 * Represents one tutorial step configured from hidden inspector fields. While enabled, it can
 * block map input, spawn a highlight and arrow for a target button, queue a translated popup, and
 * count time toward auto-completion. Init sets its key from the object name and its slot index,
 * and Awake caches the FTUE manager and the popup window. OnEnable and OnDisable pair the input
 * blocking and the enable and disable events around the time the screen is active.
 */
using UnityEngine;

[System.Serializable]
public class UI_FTUEScreen : MonoBehaviour
{
    [HideInInspector]
    public bool isLastFTUEScreen;

    [HideInInspector]
    public FTUEManager.BookmarkTriggerType bookmarkTriggerType;
    [HideInInspector]
    public bool bookmarkStart;
    [HideInInspector]
    public bool bookmarkEnd;

    [HideInInspector]
    public UI_FTUEScreen screenToShowOnComplete;

    //our focus button or clear
    [HideInInspector]
    public FTUEManager.FTUEButtons btnToFocusOn = FTUEManager.FTUEButtons.None;
    [HideInInspector]
    public FTUEManager.HighlightType highlightType = FTUEManager.HighlightType.Darkonator;
    [HideInInspector]
    public FTUEManager.ArrowTypes arrowDirection = FTUEManager.ArrowTypes.None;
    [HideInInspector]
    public float arrowOffset = 1;

    [HideInInspector]
    public bool autoProgress;

    [HideInInspector]
    public float secondsBeforeAutoProgressing;
    //the tracker we will increment
    private float autoProgressTracker;

    [HideInInspector]
    public bool disableMapControls = false;

    [HideInInspector]
    public Transform arrowLocator = null;

    [HideInInspector]
    public PopupWindowContainer.PopupIDs popupID;
    [HideInInspector]
    public string popupTitle = string.Empty;
    [HideInInspector]
    public string popupMessage = string.Empty;
    [HideInInspector]
    public bool showTitle;

    public string screenKey { get; private set; }

    private int index;
    public int Index
    {
        get { return index; }
    }    

    [HideInInspector]
    public UnityEngine.Events.UnityEvent onEnableEvent;

    [HideInInspector]
    public UnityEngine.Events.UnityEvent onDisableEvent;

    private FTUEManager ftueManager;
    private PopupWindowUI popupWindowUI;
    private GameObject myHighlight;
    private GameObject myArrow;

	// Use this for initialization
	void Awake () {
        ftueManager = ManagersMaster.FTUEManager;
        popupWindowUI = ManagersMaster.UIMaster.UIWindowPopup;
	}
	 
    void OnEnable()
    {
        // screenKey is null here if Init has not yet run.
        Debug.Log(screenKey);

        if (disableMapControls)
        {
            ManagersMaster.WorldSpaceMaster.MapManager.BlockInput();
        }
        if (btnToFocusOn != FTUEManager.FTUEButtons.None)
        {
            InitFocus();
        }
        if (popupID != PopupWindowContainer.PopupIDs.None)
        {            
            // The button text is empty, and the title and message pass through
            // LocManager.Translate before queueing.
            popupWindowUI.PopupOrQueue(new PopupMessageBase.PopupInfo(LocManager.Translate(popupTitle), null, LocManager.Translate(popupMessage), string.Empty, popupID));
        }
        onEnableEvent.Invoke();
    }

    void OnDisable()
    {
        // Unblocking is gated on the same flag as the block in OnEnable, so the two stay paired
        // only if the flag is unchanged in between.
        if (disableMapControls)
        {
            ManagersMaster.WorldSpaceMaster.MapManager.UnblockInput();
        }        
        //reset the tracker 
        autoProgressTracker = 0;

        onDisableEvent.Invoke();

        if (SingletonMonoBehaviour<AudioController>.DoesInstanceExist()) {
            AudioController.Play("UI_FTUE");
        }
    }

    public void Init(int _slot)
    {
        screenKey = gameObject.name;
        index = _slot;
    }

    private void InitFocus()
    {
        // OnDisable never clears these fields, so a re-enabled screen reuses its spawned highlight
        // and arrow unless they have been destroyed.
        if(myHighlight == null)
        {
            myHighlight = ftueManager.SpawnHighlight(btnToFocusOn, highlightType);
        }

        if(myArrow == null)
        {
            myArrow = ftueManager.SpawnArrow(arrowDirection, btnToFocusOn);
        }
    }

    void Update()
    {
        if (autoProgress)
        {
            //increment our tracker
            autoProgressTracker += Time.deltaTime;

            //if our tracker reaches our seconds notify the manager to progress our screens
            if (autoProgressTracker >= secondsBeforeAutoProgressing)
            { 
                ftueManager.CompleteFTUEScreenIfNecessary(); 
            }
        }
    }

    public void PopupConfirmCallback()
    {
        //don't want to do anything just remove it
    }
}
