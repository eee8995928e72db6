/*
 * Loads building data from three CSV files into one static table keyed by id and map unlock rules
 * from a fourth. It instantiates the map prefabs and tracks which map is shown and which building
 * is selected. Init runs its steps in a fixed order: item data, zoom setup, map info, maps, then
 * lock states. Each frame, unless input is blocked, a press may pick a building by raycast. A tap
 * then selects or deselects, and a horizontal swipe at maxZoom travels to the neighbouring map in
 * mapOrder.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One building's static data, read from one CSV row by column position; subclasses read extra
/// columns placed after Count.
/// </summary>
public class MapItemInfo
{
	/// <summary>
	/// Columns 0 to 12; Count is 13 and marks where subclass columns begin.
	/// </summary>
	public enum CSVIndex
	{
		ID = 0,
		TitleID,
		DescriptionID,
		CostToRepair,
		TimeToRepair,
		DemolishedArtwork,
		RepairingArtwork,
		BuiltArtwork,
		AutoBuild,
		AchievementOne,
		AchievementTwo,
		AchievementThree,
		CharacterToUnlock,
		Count
	}

	public string id = string.Empty;
	public string titleId = string.Empty;
	public string descriptionId = string.Empty;
	public int costToRepair;
	/// <summary>
	/// The raw repair time as read; callers use timeToRepair, which applies the config multiplier.
	/// </summary>
	public float _timeToRepair;
	public string demolishedArtwork = string.Empty;
	public string repairingArtwork = string.Empty;
	public string builtArtwork = string.Empty;
	public bool autoBuild = false;
	public string[] repairAchievements;
	public string characterId = string.Empty;

	/// <summary>
	/// Scales the CSV value by the building_time_to_repair config float. A value of 5 with
	/// multiplier 0.5 gives 2.5 minutes, which MapItem turns into 150 seconds.
	/// </summary>
	public float timeToRepair { get { return _timeToRepair * Config.GetFloat( "building_time_to_repair" ); } }

	/// <summary>
	/// Expects at least Count fields; a shorter row throws IndexOutOfRangeException.
	/// </summary>
	public virtual void Init(string[] _csvData)
	{
		string param = _csvData[(int)CSVIndex.ID];

		id = param;

		param = _csvData[(int)CSVIndex.TitleID];

		titleId = param;

		param = _csvData[(int)CSVIndex.DescriptionID];

		descriptionId = param;

		param = _csvData[(int)CSVIndex.CostToRepair];

		costToRepair = UnityUtil.ParseInt(param);

		param = _csvData[(int)CSVIndex.TimeToRepair];

		_timeToRepair = UnityUtil.ParseFloat(param);

		param = _csvData[(int)CSVIndex.DemolishedArtwork];

		demolishedArtwork = param;

		param = _csvData[(int)CSVIndex.RepairingArtwork];

		repairingArtwork = param;

		param = _csvData[(int)CSVIndex.BuiltArtwork];

		builtArtwork = param;

		param = _csvData[(int)CSVIndex.AutoBuild];

		// Any non-empty cell counts as true, so a cell holding "0" still auto-builds.
		autoBuild = !string.IsNullOrEmpty(param);

		// Blank achievement cells are dropped, so repairAchievements holds zero to three ids in
		// column order.
		List<string> achievementsList = new List<string>();

		param = _csvData[(int)CSVIndex.AchievementOne];
		if (!string.IsNullOrEmpty(param)) { achievementsList.Add(param); }

		param = _csvData[(int)CSVIndex.AchievementTwo];
		if (!string.IsNullOrEmpty(param)) { achievementsList.Add(param); }

		param = _csvData[(int)CSVIndex.AchievementThree];
		if (!string.IsNullOrEmpty(param)) { achievementsList.Add(param); }

		repairAchievements = achievementsList.ToArray();
		
		param = _csvData[(int)CSVIndex.CharacterToUnlock];
		characterId = param;
	}
}
public class CashMapItemInfo : MapItemInfo
{
	internal enum CashMapItemCSVIndex
	{
		/// <summary>
		/// The cash columns come straight after the base columns, at indices 13 and 14.
		/// </summary>
		CashGenerationPerMinute = (int)MapItemInfo.CSVIndex.Count,
		CashCap
	}

	public int cashGenerationPerMinute;
	public int cashCap;

	public override void Init(string[] _csvData)
	{
		base.Init(_csvData);

		string param = _csvData[(int)CashMapItemCSVIndex.CashGenerationPerMinute];
		cashGenerationPerMinute = UnityUtil.ParseInt(param);

		param = _csvData[(int)CashMapItemCSVIndex.CashCap];
		cashCap = UnityUtil.ParseInt(param);
	}
}
public class PerkMapItemInfo : MapItemInfo
{
	internal enum PerkMapItemCSVIndex
	{
		/// <summary>
		/// The perk type is read from column 13.
		/// </summary>
		PerkType = (int)MapItemInfo.CSVIndex.Count
	}

	public Inventory.BuildingPerkTypes perkType;

	public override void Init(string[] _csvData)
	{
		base.Init(_csvData);

		string param = _csvData[(int)PerkMapItemCSVIndex.PerkType];

		perkType = UnityUtil.ParseEnum<Inventory.BuildingPerkTypes>(param);
	}
}

public class MapManager : MonoBehaviour 
{
	public enum UpdateStates
	{
		Idle = 0,
		Selection = 1
	}

	[Header("Map Logic")]
	[SerializeField]
	private MapType defaultMap;
	[SerializeField]
	private Transform mapContainer;
	[SerializeField]
	private GameObject[] mapPrefabs;
	public Material unlockedMaterial;
	public Material lockedMaterial;

	[Header("Map Item Selection")]
	[SerializeField]
	private PinchZoom pinchZoom;
	[SerializeField]
	private LayerMask mapItemLayerMask;
	[SerializeField]
	private GameObject selectBuildingCamera;
	private Vector2 mouseStartPosition;
	private Ray selectionRay;
	private RaycastHit selectionHit;
	private bool mouseHasLeftDeadZone;
	private bool mouseDown;
	private bool cameraAtMaxZoom;
	/// <summary>
	/// The squared pixel distance a drag must reach before a release counts as a swipe. It is
	/// compared with squared lengths, so no square root is needed.
	/// </summary>
	private float swipeRecogniseDistanceSquared;

	private const float rayCastDistance = 1000.0f;

	private MapItem[] mapItems;

	private MapItem potentialActiveItem;
	private MapItem activeItem;

	/// <summary>
	/// Counts the outstanding BlockInput calls. Selection input runs only at zero, so every blocker
	/// needs its own UnblockInput.
	/// </summary>
	private int inputBlockers = 0;

	[SerializeField]
	private float swipeDistanceInches = 0.1f;

	// World map layout
	private MapType[] mapOrder = new MapType[] {
		MapType.Dumbville,
		MapType.Snow,
		MapType.Egypt,
		MapType.Space
	};

	private Dictionary<MapType, Map> mapDatabase = new Dictionary<MapType, Map>();

	private Dictionary<MapType, MapInfo> mapInfoDatabase = new Dictionary<MapType, MapInfo>();

	private MapType activeMapType = MapType.None;

	private Map[] allMaps;

	/// <summary>
	/// Each map's lock state under "Locked_" plus its type, the same key UnlockMap writes to save
	/// data. A missing entry is treated as Locked.
	/// </summary>
	private Dictionary<string, Map.LockState> currentMapLockState = new Dictionary<string, Map.LockState>();

	/// <summary>
	/// Static, so it is shared by every instance; ReadMapItemInfoCSV clears it before loading.
	/// </summary>
	private static Dictionary<string, MapItemInfo> mapItemInfoDatabase = new Dictionary<string, MapItemInfo>();

	private UIMap uiMap;

	#region Public Properties
	public MapItem[] MapItems { get { return mapItems; } }
	public MapItem ActiveItem { get { return activeItem; } }
	public PinchZoom PinchZoom { get { return pinchZoom; } }
	#endregion

	#region Public Methods
	public void BlockInput()
	{
		inputBlockers++;
	}

	/// <summary>
	/// Extra calls are ignored so the counter never goes below zero.
	/// </summary>
	public void UnblockInput()
	{
		if (inputBlockers > 0)
		{
			inputBlockers--;
		}
	}

	public void Init()
	{
		// Half the configured distance in pixels, squared. At 320 dpi and 0.1 inches that is 32
		// pixels, halved to 16, stored as 256.
		swipeRecogniseDistanceSquared = Screen.dpi * swipeDistanceInches;
		swipeRecogniseDistanceSquared /= 2.0f;
		swipeRecogniseDistanceSquared *= swipeRecogniseDistanceSquared;

		ReadMapItemInfoCSV();

		PinchZoom.Init();

		InitMapInfoDatabase();

		InitMaps();

		RefreshMapLockStates();

		uiMap = ManagersMaster.UIMaster.UIMap;

		// The selection camera stays off until a building is selected.
		selectBuildingCamera.SetActive(false);
	}

	/// <summary>
	/// The first line is a header, and data lines split on commas with no quoting, so values cannot
	/// contain commas. A duplicate map type keeps the first row. A missing file leaves the table
	/// empty, and IsMapUnlocked then reports every map but Dumbville as locked.
	/// </summary>
	private void InitMapInfoDatabase()
	{
		mapInfoDatabase.Clear();

		TextAsset text = Resources.Load<TextAsset> ("Design/CSV/Buildings/MapInfo");

		if (text == null) 
		{
			Debug.LogError (string.Empty);
			return;
		}

		string[] lines = text.text.Split (new char[] { '\n' });

		//Start i at 1 to skip the header line in the CSV
		for (int i = 1; i < lines.Length; i++) 
		{
			string[] lineValues = lines [i].TrimEnd (new char[] { '\r' }).Split (new char[] { ',' });

			//Skip any empty lines in the CSV (lines which don't start with name)
			if (string.IsNullOrEmpty (lineValues[0]))
			{
				continue;
			}

			MapInfo info = new MapInfo (lineValues);

			if (!mapInfoDatabase.ContainsKey(info.mapType)) 
			{
				mapInfoDatabase.Add (info.mapType, info);
			} 
			else 
			{
				Debug.LogError("Duplicate map info found for map type " + info.mapType + " in MapLocking.csv");
			}
		}
	}

	/// <summary>
	/// Instantiates each prefab under mapContainer, indexes the maps by type and reads their lock
	/// states. It then initialises each map and gathers all items into mapItems, clears every
	/// item's marker and shows defaultMap.
	/// </summary>
	private void InitMaps()
	{
		mapDatabase.Clear ();
		
		List<Map> mapList = new List<Map>();
		
		List<MapItem> mapItemList = new List<MapItem>();
		
		int count = 0;
		
		count = 0;
		
		while (count < mapPrefabs.Length)
		{
			GameObject mapObject = Instantiate(mapPrefabs[count].gameObject, mapContainer, false);
			
			Map map = mapObject.GetComponent<Map>();
			
			mapList.Add(map);
			
			++count;
		}
		
		// populate map database
		allMaps = mapList.ToArray();
		
		count = 0;
		
		while (count < allMaps.Length) 
		{
			Map map = allMaps[count];
			
			if (!mapDatabase.ContainsKey(map.mapType)) 
			{
				mapDatabase.Add (map.mapType, map);
			} 
			else 
			{
				// A second map of the same type stays in allMaps but GetMap cannot reach it.
				Debug.LogError ("Duplicate Maps found with the same mapType. mapType is " + map.mapType + " and gameObject name is " + map.name);
			}
			
			++count;
		}
		
		// Every map reads its saved lock state before any map item is read, since an item whose
		// repair finished while the game was closed completes in Map.Init and refreshes the lock
		// states of all maps.
		for (int i = 0; i < allMaps.Length; ++i)
		{
			allMaps[i].RefreshMapLockState();
		}

		count = 0;
		
		while (count < allMaps.Length) 
		{
			Map map = allMaps[count];
			
			if (mapDatabase.ContainsKey (map.mapType)) 
			{			
				map.Init ();
				
				for (int i = 0; i < map.mapItems.Length; ++i)
				{
					mapItemList.Add (map.mapItems[i]);
				}
			}

			++count;
		}
		
		mapItems = mapItemList.ToArray ();
		
		for (int i = 0; i < mapItems.Length; ++i)
		{
			mapItems[i].RemoveNotification();
		}
		
		EnableMap(defaultMap);
	}

	/// <summary>
	/// Lets each map recheck its own lock state, then copies that state into currentMapLockState,
	/// adding the key the first time.
	/// </summary>
	public void RefreshMapLockStates()
	{
		for (int i = 0; i < allMaps.Length; ++i)
		{
			allMaps[i].CheckForLockStateUpdate();

			if(currentMapLockState.ContainsKey("Locked_" + allMaps[i].mapType))
			{
				currentMapLockState["Locked_" + allMaps[i].mapType] = allMaps[i].CurrentLockState;
			}
			else
			{
				currentMapLockState.Add("Locked_" + allMaps[i].mapType, allMaps[i].CurrentLockState);
			}
		}
	}

	/// <summary>
	/// Choosing the map already shown does nothing. Otherwise the previous map is hidden, unless it
	/// is None, and the new one is shown. Its title and lock banner are then updated.
	/// </summary>
	public void EnableMap(MapType _mapType)
	{
		if (_mapType == activeMapType)
		{
			return;
		}
		else if (activeMapType != MapType.None)
		{
			DisableMap(activeMapType);
		}

		GetMap(_mapType).gameObject.SetActive(true);

		activeMapType = _mapType;

		ManagersMaster.UIMaster.UIMap.SetMapTitle(LocManager.Translate(GetMap(activeMapType).mapInfo.localisedTitle));
		ManagersMaster.UIMaster.UIMap.SetMapLockStatus(GetMap(activeMapType).CurrentLockState == Map.LockState.Locked);
	}

	public void Save()
	{
		for (int i = 0; i < allMaps.Length; ++i)
		{
			allMaps[i].SaveMapItems();
		}
	}
	#endregion

	#region Private Methods
	private void DisableMap(MapType _mapType)
	{
		GetMap(_mapType).gameObject.SetActive(false);
	}

	/// <summary>
	/// An unknown type logs an error and returns null.
	/// </summary>
	public Map GetMap(MapType _mapType)
	{
		if (mapDatabase.ContainsKey(_mapType))
		{
			return mapDatabase[_mapType];
		}

		Debug.LogError("Trying to get a map that hasn't been added to mapDatabase. Map has type of " + _mapType);
		return null;
	}

	/// <summary>
	/// Reads generic, cash and perk buildings in that order into one table, so an id must be unique
	/// across all three files. A repeat keeps the first info read and logs an error. A missing file
	/// is logged and skipped.
	/// </summary>
	private void ReadMapItemInfoCSV()
	{
		mapItemInfoDatabase.Clear ();

		/// NORMAL BUILDINGS

		TextAsset text = Resources.Load<TextAsset> ("Design/CSV/Buildings/GenericBuildings");

		if (text == null) 
		{
			Debug.LogError ("No GenericBuildings.csv found at location Design/CSV/Buildings/GenericBuildings");
		}
		else
		{
			string[] lines = text.text.Split (new char[] { '\n' });
			
			//Start i at 1 to skip the header line in the CSV
			for (int i = 1; i < lines.Length; i++) 
			{
				string[] lineValues = lines [i].TrimEnd (new char[] { '\r' }).Split (new char[] { ',' });
				
				//Skip any empty lines in the CSV (lines which don't start with name)
				if (string.IsNullOrEmpty (lineValues[0]))
				{
					continue;
				}

				MapItemInfo info = new MapItemInfo();

				info.Init(lineValues);
				
				if (!mapItemInfoDatabase.ContainsKey(info.id)) 
				{
					mapItemInfoDatabase.Add(info.id, info);
				} 
				else 
				{
					Debug.LogError("Duplicated MapItemInfo found in database with id " + info.id);
				}
			}
		}

		/// CASH BUILDINGS

		text = Resources.Load<TextAsset> ("Design/CSV/Buildings/CashGeneratingBuildings");

		if (text == null) 
		{
			Debug.LogError ("No CashGeneratingBuildings.csv found at location Design/CSV/Buildings/CashGeneratingBuildings");
		}
		else
		{
			string[] lines = text.text.Split (new char[] { '\n' });
			
			//Start i at 1 to skip the header line in the CSV
			for (int i = 1; i < lines.Length; i++) 
			{
				string[] lineValues = lines [i].TrimEnd (new char[] { '\r' }).Split (new char[] { ',' });
				
				//Skip any empty lines in the CSV (lines which don't start with name)
				if (string.IsNullOrEmpty (lineValues[0]))
				{
					continue;
				}

				CashMapItemInfo info = new CashMapItemInfo();

				info.Init(lineValues);
				
				if (!mapItemInfoDatabase.ContainsKey (info.id)) 
				{
					mapItemInfoDatabase.Add (info.id, info);
				} 
				else 
				{
					Debug.LogError("Duplicated MapItemInfo found in database with id " + info.id);
				}
			}
		}

		/// PERK BUILDINGS

		text = Resources.Load<TextAsset> ("Design/CSV/Buildings/PerkBuildings");

		if (text == null) 
		{
			Debug.LogError (string.Empty);
		}
		else
		{
			string[] lines = text.text.Split (new char[] { '\n' });
			
			//Start i at 1 to skip the header line in the CSV
			for (int i = 1; i < lines.Length; i++) 
			{
				string[] lineValues = lines [i].TrimEnd (new char[] { '\r' }).Split (new char[] { ',' });
				
				//Skip any empty lines in the CSV (lines which don't start with name)
				if (string.IsNullOrEmpty (lineValues[0]))
				{
					continue;
				}

				PerkMapItemInfo info = new PerkMapItemInfo();

				info.Init(lineValues);
				
				if (!mapItemInfoDatabase.ContainsKey (info.id)) 
				{
					mapItemInfoDatabase.Add (info.id, info);
				} 
				else 
				{
					Debug.LogError("Duplicated MapItemInfo found in database with id " + info.id);
				}
			}
		}
	}

	public MapItemInfo GetMapItemInfo(string _id)
	{
		if (mapItemInfoDatabase.ContainsKey(_id))
		{
			return mapItemInfoDatabase[_id];
		}
		
		Debug.LogError("No MapItemInfo found in database with id " + _id);
		return null;
	}

	/// <summary>
	/// A selected building is dropped with a full camera and UI reset, and every map writes its
	/// lock state to save data.
	/// </summary>
	private void OnDisable()
	{
		if(activeItem)
		{
			DeRegisterActiveMapItem(true);
		}

		selectBuildingCamera.SetActive(false);
		
		// save lock states of maps
		
		for (int i = 0; i < allMaps.Length; ++i)
		{
			allMaps[i].SaveMapLockState();
		}
	}

	/// <summary>
	/// activeItem is set before OnSelect runs. The train station is hidden only when zooming in.
	/// </summary>
	public void RegisterActiveMapItem(MapItem _mapItem, bool _zoomIn = false)
	{
		ManagersMaster.FTUEManager.CompleteFTUEScreenIfNecessary();

		activeItem = _mapItem;
		activeItem.OnSelect(_zoomIn);

		selectBuildingCamera.SetActive(true);
		
		if(_zoomIn)
		{
			GetMap(activeMapType).ToggleTrainStation(false);
		}
	}
	
	/// <summary>
	/// Without _resetCamAndUI only the building and UI are released, as when switching straight to
	/// another building. With it, the train station returns, the selection camera turns off and the
	/// camera snaps back to its default position at maxZoom.
	/// </summary>
	public void DeRegisterActiveMapItem(bool _resetCamAndUI = false)
	{
		if(activeItem) 
		{
			activeItem.OnDeselect();
		}
		
		if(uiMap)
		{
			uiMap.DeRegisterActiveMapItem(_resetCamAndUI);
		}
		
		if(_resetCamAndUI)
		{	
			GetMap(activeMapType).ToggleTrainStation(true);

			selectBuildingCamera.SetActive(false);
			
			PinchZoom.StartSnappingTo(PinchZoom.defaultPos, PinchZoom.maxZoom, -1.0f, PinchZoom.ActivateZoomedOutWobble);
		}

		activeItem = null;
	}

	private void Update()
	{
		if (inputBlockers == 0)
		{
			UpdateLandscapeItemSelection();
		}
	}

	/// <summary>
	/// A press records the start point and, on an unlocked map, raycasts for a building other than
	/// the selected one. A drag only marks whether the pointer left the dead zone. On release, a
	/// tap changes the selection and a swipe may travel, and the press state is reset afterwards.
	/// </summary>
	private void UpdateLandscapeItemSelection()
	{	
		Vector2 mousePos = InputUtil.MousePosition ();
		
		if (InputUtil.MousePressed ()) 
		{
			if(!InputUtil.IsWorldHovered()) { return; }

			// Swipe travel needs the field of view to equal maxZoom both here and on release.
			cameraAtMaxZoom = (pinchZoom.childCamera.fieldOfView == pinchZoom.maxZoom);

			mouseDown = true;
			
			mouseHasLeftDeadZone = false;
			
			mouseStartPosition = InputUtil.MousePosition();

			if(IsMapUnlocked(activeMapType))
			{
				selectionRay = ManagersMaster.GetCamera(CameraTypes.Map).ScreenPointToRay(Input.mousePosition);
				
				// get the map item under the pointer, if any
				if( Physics.Raycast( selectionRay, out selectionHit, rayCastDistance, mapItemLayerMask) ) 
				{					
					MapItem item = selectionHit.transform.GetComponent<MapItem>();

					// The selected building is never kept as a candidate, so tapping it again
					// reaches the branch that deselects it.
					if(item != null && item != activeItem)
					{
						potentialActiveItem = item;
					}
				}
			}
		} 
		else if(mouseDown)
		{
			if (InputUtil.MouseReleased ()) 
			{
				if(!mouseHasLeftDeadZone)
				{
					if(IsMapUnlocked(activeMapType))
					{
						if(potentialActiveItem != null)
						{
							// With another building selected, the selection switches without a
							// reset or zoom. With none selected, the new one is selected and the
							// camera zooms in.
							if(activeItem && activeItem != potentialActiveItem)
							{
								DeRegisterActiveMapItem();
								RegisterActiveMapItem(potentialActiveItem);
							}
							else
							{
								RegisterActiveMapItem(potentialActiveItem, true);
							}
						} 
						else if(activeItem)
						{
							DeRegisterActiveMapItem(true);
						}
						
					}
				}
				else
				{
					// Swipe travel is not allowed while the FTUE screen is showing. Returning here
					// also skips the reset below, so mouseDown stays set until the next press; the
					// pressed building is let go, so a later tap on the ground cannot select it.
					if (ManagersMaster.UIMaster.PanelManager.IsScreenEnabled(PanelID.FTUE))
					{
						potentialActiveItem = null;
						return;
					}

					if (cameraAtMaxZoom && pinchZoom.childCamera.fieldOfView == pinchZoom.maxZoom)
					{
						Vector2 newPos = InputUtil.MousePosition () - mouseStartPosition;
						newPos.Normalize ();
						
						// The swipe vector is normalised, so this accepts swipes within about 37
						// degrees of horizontal, since 0.8 is that angle's cosine. Rightward goes
						// to the previous map in mapOrder and leftward to the next, with no wrap
						// at either end.
						if (Mathf.Abs (newPos.x) > 0.8f)
						{
							// A map missing from mapOrder gives -1, so a rightward swipe does
							// nothing and a leftward one goes to mapOrder[0].
							int currentMap = GetMapIndex (activeMapType);

							if(newPos.x > 0.0f)
							{
								if(currentMap > 0)
								{
									TransitionToNewMap(mapOrder[currentMap - 1]);
								}
							}
							else if(newPos.x < 0.0f)
							{
								if(currentMap < mapOrder.Length-1)
								{
									TransitionToNewMap(mapOrder[currentMap + 1]);
								}
							}
						}
					}
				}
				
				cameraAtMaxZoom = false;
				mouseDown = false;
				potentialActiveItem = null;
				mouseHasLeftDeadZone = false;
			} 
			else if(InputUtil.MouseDrag ())
			{
				Vector3 swipeOffset = mousePos - mouseStartPosition;
				
				float magnitude = Vector3.SqrMagnitude(swipeOffset);

				// Once set, the flag stays set until release.
				if(magnitude >= swipeRecogniseDistanceSquared)
				{
					mouseHasLeftDeadZone = true;
				}
			}
		}
	}

	/// <summary>
	/// Does not switch maps itself; it hands the target to UITravel and opens the travel transition
	/// screen.
	/// </summary>
	private void TransitionToNewMap(MapType _mapType)
	{
		ManagersMaster.UIMaster.UITravel.Init(_mapType);
		ManagersMaster.UIMaster.PanelManager.EnableScreen(PanelID.TravelTransition);
	}

	public MapInfo GetMapInfo(MapType _mapType)
	{
		if(mapInfoDatabase.ContainsKey(_mapType))
		{
			return mapInfoDatabase[_mapType];
		}
		
		Debug.LogError("No MapInfo found for map with mapType " + _mapType);
		return null;
	}

	/// <summary>
	/// Dumbville is always open, and any other map needs a MapInfo row. It is then unlocked by a
	/// cached Unlocked or UnlockedButNotSeen state, by having no dependency, or by its dependency's
	/// BuiltPercentage reaching percentageComplete. With a threshold of 50 and the dependency at
	/// 60, this returns true while the cache still says Locked.
	/// </summary>
	public bool IsMapUnlocked(MapType _mapType)
	{
		if (_mapType == MapType.Dumbville)
		{
			return true;
		}

		if(!mapInfoDatabase.ContainsKey(_mapType))
		{
			return false;
		}

		Map.LockState lockState;
		
		if(!currentMapLockState.TryGetValue("Locked_" + _mapType, out lockState))
		{
			lockState = Map.LockState.Locked;
		}

		if(lockState == Map.LockState.Unlocked || lockState == Map.LockState.UnlockedButNotSeen)
		{
			return true;
		}

		MapInfo mapInfo = GetMapInfo(_mapType);

		if(mapInfo.dependancy == MapType.None)
		{
			return true;
		}

		Map dependantMap = GetMap(mapInfo.dependancy);

		return dependantMap.BuiltPercentage >= mapInfo.percentageComplete;
	}
	
	/// <summary>
	/// Acts only on a map cached as Locked or missing from the cache. The map, save data and cache
	/// all become UnlockedButNotSeen. The paired minigame's "LockState_" key is set to 1 the first
	/// time only, which MinigameManager.HasNewMinigame reads. Save data is flushed before the
	/// analytics event.
	/// </summary>
	public bool UnlockMap(MapType mapType)
	{
		Map.LockState lockState;
		
		if(!currentMapLockState.TryGetValue("Locked_" + mapType, out lockState))
		{
			lockState = Map.LockState.Locked;
		}
		
		if (lockState != Map.LockState.Locked)
		{
			return false;
		}

		Map map = GetMap(mapType);
		if (map == null)
		{
			return false;
		}

		Map.LockState newLockState = Map.LockState.UnlockedButNotSeen;
		
		map.SetLockState( newLockState );
		SaveHandler.SetString("Locked_" + mapType, newLockState.ToString() );
		
		currentMapLockState["Locked_" + mapType] = newLockState;

		// check if we've unlocked a new mini game at the same time
		string minigameLockSaveKey = "LockState_" + map.minigameUnlockedWithMap.ToString();
		
		// show new map notification
		ManagersMaster.UIMaster.UIMap.ToggleNewMapNotification(true);
		
		// show new mini game notification if we haven't already unlocked it before
		if(SaveHandler.GetInt(minigameLockSaveKey, 0) == 0)
		{
			// save with the new unlock value
			SaveHandler.SetInt(minigameLockSaveKey, 1);
			
			ManagersMaster.UIMaster.UIMap.ToggleNewMiniGameNotification(true);
		}

		SaveHandler.Flush();

		Analytics.LogEvent (string.Format (Analytics.kEvWorldUnlocked, mapType.ToString().ToLower()), null);

		return true;
	}

	/// <summary>
	/// Checks every item on every map, whatever its repair state.
	/// </summary>
	public bool IsCharacterReservedByMapItem(string _charID)
	{
		for(int i = 0; i < mapItems.Length; i++)
		{
			string character = mapItems[i].Info.characterId;

			if(string.IsNullOrEmpty(character))
			{
				continue;
			}
			
			if(character == _charID)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Both built states share the built artwork and every path starts with "Buildings/". An
	/// unhandled state logs an error and returns an empty string.
	/// </summary>
	public string GetPrefabPathForMapItem(MapItemInfo _info, MapItem.MapItemState _mapItemState)
	{
		string prefabLocation = string.Empty;

		switch(_mapItemState)
		{
			case MapItem.MapItemState.Demolished:
			{
				prefabLocation = "Buildings/" + _info.demolishedArtwork;
				break;
			}
			case MapItem.MapItemState.Repairing:
			{
				prefabLocation = "Buildings/" + _info.repairingArtwork;
				break;
			}
			case MapItem.MapItemState.BuiltWithCharLocked:
			case MapItem.MapItemState.Built:
			{
				prefabLocation = "Buildings/" + _info.builtArtwork;
				break;
			}
			default:
			{
				Debug.LogError("No prefab location implemented for map item with state " + _mapItemState);
				break;
			}
		}

		return prefabLocation;
	}
	
	/// <summary>
	/// Completes every demolished or repairing building on the shown map at once through
	/// OnRepairComplete, with no timer or cost.
	/// </summary>
	public void AutoBuildAllBuildings()
	{
		Map currentMap = GetMap(activeMapType);
		
		int mapItemsCount = currentMap.mapItems.Length;

		for(int i = 0; i < mapItemsCount; i++)
		{
			MapItem item = currentMap.mapItems[i];

			if(item.CurrentMapItemState == MapItem.MapItemState.Demolished || 
			   item.CurrentMapItemState == MapItem.MapItemState.Repairing)
			{
				item.OnRepairComplete();
			}
		}
	}

	/// <summary>
	/// Returns the position in mapOrder, or -1 when the map is absent.
	/// </summary>
	public int GetMapIndex(MapType _mapType)
	{
		for(int i = 0; i < mapOrder.Length; ++i)
		{
			if(mapOrder[i] == _mapType)
			{
				return i;
			}
		}

		return -1;
	}
	#endregion
}
