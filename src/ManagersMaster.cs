/*
 * A single scene object owns the game's managers through serialized references and exposes them
 * through static properties. Awake rejects a second instance, then initialises every subsystem in
 * a fixed order where some steps depend on state set by earlier ones. It keeps a map from camera
 * type to camera, gathered from CameraMapper components under the world and UI roots. It also
 * controls global audio muting and saves every persistent system whenever the app quits, pauses or
 * changes focus.
 */
using System.Collections.Generic;
using UnityEngine;

public class ManagersMaster : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. Every static property reads through it, so they can only be used after Awake
    /// has run.
    /// </summary>
    private static ManagersMaster instance;

    public static bool AudioMuted = false;

    [SerializeField]
    private UIMaster uIMaster;
    [SerializeField]
    private WorldSpaceMaster worldSpaceMaster;
    [SerializeField]
    private CharacterManager characterManager;
    [SerializeField]
    private MinigameManager minigameManager;
    [SerializeField]
    private LocManager locManager;
    [SerializeField]
    private PFXManager pfxManager;
    [SerializeField]
    private BuildingPerkManager buildingPerkManager;
    [SerializeField]
    private PerkManager perkManager;
    [SerializeField]
    private FTUEManager ftueManager;
    [SerializeField]
    private IAPManager iAPManager;
    [SerializeField]
    private FPPManager fppManager;

    /// <summary>
    /// Filled by MapCameras; each CameraTypes value maps to at most one camera.
    /// </summary>
    private static Dictionary< CameraTypes, Camera >    cameraMap   = new Dictionary< CameraTypes, Camera >();

    public static UIMaster UIMaster
    {
        get{ return instance.uIMaster; }
    }

    public static WorldSpaceMaster WorldSpaceMaster
    {
        get{ return instance.worldSpaceMaster; }
    }

    public static CharacterManager CharacterManager
    {
        get{ return instance.characterManager; }
    }

    public static MinigameManager MinigameManager
    {
        get{ return instance.minigameManager; }
    }

    public static LocManager LocManager
    {
        get{ return instance.locManager; }
    }

    public static PFXManager PFXManager
    {
        get{ return instance.pfxManager; }
    }

    public static BuildingPerkManager BuildingPerkManager
    {
        get { return instance.buildingPerkManager; }
    }

    public static PerkManager PerkManager
    {
        get { return instance.perkManager; }
    }

    public static FTUEManager FTUEManager
    {
        get { return instance.ftueManager; }
    }

    public static IAPManager IAPManager
    {
        get{ return instance.iAPManager; }
    }

    public static FPPManager FPPManager
    {
        get{ return instance.fppManager; }
    }
    
    private void Awake()
    {
        if( instance != null )
        {
            // Throwing stops the second copy before it can replace instance.
            throw new UnityException( "Multiple instances of ManagersMaster found in scene" ); 
        }

        // This must be set before the calls below, since they go through the static properties.
        instance = this;

        HandleLowResDevices();
        // Cameras are mapped before the managers initialise, so GetCamera already works during the
        // Init calls below.
        MapCameras();

        // Pre-initialises subsystems like analytics before init (e.g. setting up mediation callbacks)
        // This needs to happen here before Advertisement.Initialize is called thru PFXManager.Init() e.g., for MoPub mediation callbacks
        IAPManager.PreInit();
        
        DefaultVariables.Init();
        // Achievements load before characters; CharacterStats reads achievement state when
        // counting deaths.
        AchievementManager.Init();
        Inventory.Load();
        PFXManager.Init();   
        LocManager.Init();
        FTUEManager.Init();  
        // global:: names the static CharacterManager class rather than the property of the same
        // name on this class.
        global::CharacterManager.Init();
        UIMaster.Init();    
        // Called through the field instead of the static property; both reach the same object.
        perkManager.Init();    
        MinigameManager.Init();       
        WorldSpaceMaster.Init();
        BuildingPerkManager.Init();
        CosmeticSystem.Init();
        // Once the costumes, and so the lives, are known: characters whose hospital time ran out
        // while the game was closed leave the hospital.
        UIMaster.UIHospital.UpdateBeds();
        PushNotifications.Init();
        Config.Init();
        Analytics.Init();
        // Reads HoursFPPIsAvailable, which relies on DefaultVariables being initialised near the
        // top.
        FPPManager.Init();

        // After UIMaster is initialized
        IAPManager.PostInit();

        // Applies the saved mute choice at start-up.
        ResetAudioMutedToDefault();
    }

    // Finds all Cameras within the ManagersMaster prefab and maps them against a CameraTypes enum
    private static void MapCameras()
    {
        cameraMap.Clear();
        // Passing true includes inactive children, so cameras on disabled objects are mapped too.
        CameraMapper[] worldSpaceCameraMapperArray  = WorldSpaceMaster.GetComponentsInChildren< CameraMapper >( true );
        CameraMapper[] uICameraMapperArray          = UIMaster.GetComponentsInChildren< CameraMapper >( true );

        for( int i = 0; i < worldSpaceCameraMapperArray.Length; i++ )
        {
            AddCamera( worldSpaceCameraMapperArray[ i ] );
        }

        for( int i = 0; i < uICameraMapperArray.Length; i++ )
        {
            AddCamera( uICameraMapperArray[ i ] );
        }
    }

    public static void AddCamera( CameraMapper _cameraMapper )
    {
        // The first camera registered for a type wins, and later ones are logged and ignored.
        // World cameras are registered before UI cameras.
        if( cameraMap.ContainsKey( _cameraMapper.cameraType ) )
        {
            Debug.LogError( "Multiple Cameras marked with same CameraType. CameraType is " + _cameraMapper.cameraType );
            return;
        }

        cameraMap.Add( _cameraMapper.cameraType, _cameraMapper.cam );
    }

    public static Camera GetCamera( CameraTypes _cameraType )
    {
        if( !cameraMap.ContainsKey( _cameraType ) )
        {
            Debug.LogError( "No Camera mapped to CameraTypes " + _cameraType + " this may be due to accessing it just before it has been added." );
            return null;
        }

        return cameraMap[ _cameraType ];
    }
    
    // Mute or unmute game audio
    // Note, this will not persist across sessions.
    public static void ToggleAudioMuted( bool _muted )
    {
        // Unmuting sets the volume to full, not back to any earlier level.
        AudioController.SetGlobalVolume( _muted ? 0f : 1f );

        AudioMuted = _muted;
    }

    public static void ResetAudioMutedToDefault()
    {
        // Stored as 1 for muted; a missing key reads as 0, which means unmuted.
        ToggleAudioMuted( SaveHandler.GetInt( "AudioMuted", 0 ) == 1 );
    }

    // Mute and toggle audio while saving the option as the new default.
    // Persists across sessions (saves to Save/Playerprefs)
    public static void SetDefaultAudioMuted( bool _muted )
    {
        // Without an audio controller, nothing is changed or saved.
        if( !SingletonMonoBehaviour<AudioController>.DoesInstanceExist ( ) )
        {
            Debug.LogError( "Trying to toggle the global audio but no Audio Controller was found" );
            return;
        }
        
        ToggleAudioMuted( _muted );
        
        SaveHandler.SetInt( "AudioMuted", _muted ? 1 : 0 );

        SaveHandler.Flush();
    }

    private void OnApplicationQuit()
    {
        SaveAll();
    }

    private void OnApplicationFocus( bool _focus )
    {
        // Runs on both gaining and losing focus, as well as on pause and quit, so progress is
        // written whenever the app may be suspended.
        SaveAll();
    }

    private void OnApplicationPause( bool pauseStatus ) 
    {
        SaveAll();
    }

    private void SaveAll()
    {
        AchievementManager.Save();
        CosmeticSystem.Save();
        global::CharacterManager.Save();
        Inventory.Save();
        BuildingPerkManager.Save();
        worldSpaceMaster.MapManager.Save();
        // Each system writes its own keys first, then one Flush commits them together.
        SaveHandler.Flush();
    }

    private void Update()
    {
        Analytics.Update( Time.unscaledDeltaTime );
        PushNotifications.Update();
        // In debug builds only, keys 1 to 3 complete the first three achievements.
        if( Debug.isDebugBuild )
        {
            if( Input.GetKeyDown( KeyCode.Alpha1 ) )
            {
                AchievementManager.AchievementsIterator[ 0 ].SetComplete( true );
            }
            
            if( Input.GetKeyDown( KeyCode.Alpha2 ) )
            {
                AchievementManager.AchievementsIterator[ 1 ].SetComplete( true );
            }
            
            if( Input.GetKeyDown( KeyCode.Alpha3 ) )
            {
                AchievementManager.AchievementsIterator[ 2 ].SetComplete( true );
            }
        }
    }

    private static void HandleLowResDevices()
    {
        // Tell it to cap at 60. This only really caps perf on high framerate devices. Lower end devices will just go as fast as they can. 
        Application.targetFrameRate = 60;

        LowEndDevice.DownRes();
    }

    private void OnGUI()
    {
        if( Debug.isDebugBuild )
        {
            // Debug builds show the current screen resolution in the top-left corner.
            GUI.Label( new Rect( 10, 10, 100, 100 ), Screen.currentResolution.ToString() );
        }
    }
}
