// The world of the scene: WorldSpaceMaster with the map manager, the maps and their buildings, the map camera rig,
// and the building art that the map loads by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;

public static partial class Scene
{
    /// <summary>Each map of the scene with its buildings: id and kind (the building tables name them).</summary>
    static readonly (MapType map, MiniGameType game, string prefix)[] maps =
    {
        (MapType.Dumbville, MiniGameType.AeroplaneCruise, "dv"), (MapType.Snow, MiniGameType.SkiAdventure, "sn"),
        (MapType.Egypt, MiniGameType.PyramidRun, "eg"), (MapType.Space, MiniGameType.SpaceDrift, "sp"),
    };

    /// <summary>Buildings are laid on the map in rows of three, this far apart; the map camera is this far from the map.</summary>
    const float buildingSpacing = 10f;
    const float cameraDistance = 100f;

    static WorldSpaceMaster BuildWorld(Transform _parent)
    {
        WorldSpaceMaster world = Child<WorldSpaceMaster>(_parent, "WorldSpaceMaster");

        MapManager mapManager = Child<MapManager>(world.transform, "MapManager");
        Set(world, "mapManager", mapManager);
        Transform mapContainer = Node(mapManager.transform, "Maps").transform;
        Set(mapManager, "mapContainer", mapContainer);
        Set(mapManager, "defaultMap", MapType.Dumbville);
        Set(mapManager, "mapItemLayerMask", (LayerMask)(1 << LayerMask.NameToLayer("MapItem")));
        Set(mapManager, "mapPrefabs", maps.Select(m => BuildMap(m.map, m.game, m.prefix)).ToArray());

        // The camera rig: the map lies in the rig's x-y plane, as PinchZoom pans along the rig's right and up and snaps
        // to z 0. PinchZoom moves the rig and zooms the child camera's field of view; the camera looks at the map from
        // in front, and the pan limits reach a little past what it sees at full zoom-out.
        PinchZoom pinchZoom = Child<PinchZoom>(world.transform, "PinchZoom");
        Transform rotation = Node(pinchZoom.transform, "Rotation").transform;
        Camera mapCamera = Child<Camera>(rotation, "MapCamera");
        mapCamera.transform.localPosition = new Vector3(0f, 0f, -cameraDistance);
        mapCamera.fieldOfView = pinchZoom.maxZoom;
        Camera selectCamera = Child<Camera>(mapCamera.transform, "SelectBuildingCamera");
        Set(pinchZoom, "childCamera", mapCamera);
        Set(pinchZoom, "selectedBuildingCamera", selectCamera);
        Set(pinchZoom, "rotationTransform", rotation);
        Set(pinchZoom, "boundsCheckDist", cameraDistance);
        pinchZoom.panLimitLeft = pinchZoom.panLimitRight = pinchZoom.panLimitUp = pinchZoom.panLimitDown = buildingSpacing;
        Set(mapManager, "pinchZoom", pinchZoom);
        Set(mapManager, "selectBuildingCamera", selectCamera.gameObject);
        Mapper(mapCamera, CameraTypes.Map);
        return world;
    }

    /// <summary>A CameraMapper beside the camera, as the scene marks each camera with its type.</summary>
    static void Mapper(Camera _camera, CameraTypes _type)
    {
        CameraMapper mapper = _camera.gameObject.AddComponent<CameraMapper>();
        mapper.cameraType = _type;
        mapper.cam = _camera;
    }

    /// <summary>A map prefab: the Map with its destruction meshes (one for each half built) and one building a row of each table that names a building of this map.</summary>
    static GameObject BuildMap(MapType _type, MiniGameType _game, string _prefix)
    {
        GameObject prefab = EngineHost.NewPrefab(_type.ToString());
        prefab.SetActive(false);
        Map map = prefab.AddComponent<Map>();
        map.mapType = _type;
        map.minigameUnlockedWithMap = _game;
        map.mapDestructionMeshes = Enumerable.Range(0, 3).Select(i => Child<MeshRenderer>(prefab.transform, "Destruction" + i).gameObject).ToArray();

        (string table, Type kind)[] tables =
        {
            ("GenericBuildings", null), ("CashGeneratingBuildings", typeof(CashGeneratingMapItem)), ("PerkBuildings", typeof(PerkMapItem)),
        };
        int index = 0;
        foreach ((string table, Type kind) in tables)
        {
            foreach (string[] row in Rows("Design/CSV/Buildings/" + table).Where(r => r[0].StartsWith(_prefix + "_")))
            {
                Type type = kind ?? (row[0].EndsWith("_station") ? typeof(StationMapItem) : typeof(HospitalMapItem));
                BuildBuilding(prefab.transform, type, row[0], !string.IsNullOrEmpty(row[12]), index++);
            }
        }
        Fill.All(prefab, "MapItem.characterSpawnLocation", "MapItem.characterContainer");
        return prefab;
    }

    static void BuildBuilding(Transform _map, Type _type, string _id, bool _hasCharacter, int _index)
    {
        GameObject go = Node(_map, _id, new Vector3((_index % 3 - 1) * buildingSpacing, (1 - _index / 3) * buildingSpacing, 0f));
        go.layer = LayerMask.NameToLayer("MapItem");
        go.AddComponent<BoxCollider>().size = new Vector3(6f, 6f, 6f);
        go.AddComponent<Animator>();
        MapItem item = (MapItem)go.AddComponent(_type);
        item.id = _id;
        if (_hasCharacter)
        {
            item.characterSpawnLocation = Node(go.transform, "CharacterSpawnLocation").transform;
            item.characterContainer = Node(go.transform, "CharacterContainer").transform;
        }
        foreach (string state in new[] { "_Demolished", "_Built" })
        {
            Art("Buildings/" + _id + state);
        }
    }

    /// <summary>A blank art prefab at a Resources path, registered once.</summary>
    static GameObject Art(string _path)
    {
        if (Resources.Load<GameObject>(_path) is GameObject existing)
        {
            return existing;
        }
        GameObject art = EngineHost.NewPrefab(_path.Substring(_path.LastIndexOf('/') + 1));
        EngineHost.RegisterPrefab(_path, art);
        return art;
    }

    /// <summary>The rows of a data table of the game, without its header.</summary>
    static IEnumerable<string[]> Rows(string _path)
    {
        return Resources.Load<TextAsset>(_path).text.Split('\n').Skip(1).Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).Select(l => l.Split(','));
    }

    static void BuildPrefabs()
    {
        Art("Buildings/Scaffolding");
        BuildCharacters();
    }
}
