// The world of the scene: WorldSpaceMaster with the map manager, the maps, the mini-games and the cameras.
using UnityEngine;

public static partial class Scene
{
    static WorldSpaceMaster BuildWorld(Transform _parent)
    {
        WorldSpaceMaster world = Child<WorldSpaceMaster>(_parent, "WorldSpaceMaster");
        world.minigames = new MiniGame[0];
        return world;
    }

    static void BuildPrefabs()
    {
    }
}
