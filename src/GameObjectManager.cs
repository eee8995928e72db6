using System.Collections.Generic;
using UnityEngine;

public class GameObjectManager
{
	private static Dictionary<string, GameObject> gameObjectDict = new Dictionary<string, GameObject>();
	private static DebugLogging logger = new DebugLogging(DebugLogging.DebugTypes.None);

	/// <summary>
	/// Caches each loaded prefab by path; a failed load returns null and is not cached, so it is
	/// retried next time.
	/// </summary>
	public static GameObject GetPrefab( string _gameObjectPath )
	{
		if( !gameObjectDict.ContainsKey( _gameObjectPath ) )
		{
			GameObject go = Resources.Load<GameObject>( _gameObjectPath );
			if (go == null)	// file not found
			{
				Debug.LogError( "No prefab found at location " + _gameObjectPath );
				return go;
			}
			
			gameObjectDict.Add( _gameObjectPath, go );
		}
		
		return gameObjectDict[ _gameObjectPath ];
	}

	// Clears the dictionary. If a prefab name is given, it'll only unload prefabs that match the given name.
	public static void ClearCache(string _prefabNamesToMatch = null)
	{
		if (string.IsNullOrEmpty(_prefabNamesToMatch))
		{
			gameObjectDict.Clear();
		}
		else
		{
			List<string> toUnload = new List<string>();
			foreach(string s in gameObjectDict.Keys)
			{
				// Matches by substring of the path, so a short name can remove more entries than
				// intended.
				if (s.Contains(_prefabNamesToMatch))
					toUnload.Add(s);
			}
				
			logger.Log("Unloading " + toUnload.Count + " prefabs from cache of " + gameObjectDict.Keys.Count);
			for(int i = 0; i < toUnload.Count; ++i)
			{
				logger.Log(" - " + toUnload[i]);
				gameObjectDict.Remove(toUnload[i]);
			}
		}
		
		// Because we're removing references to them from the rossource manager, we now need to manually clear out resources.
		Resources.UnloadUnusedAssets();
	}
}
