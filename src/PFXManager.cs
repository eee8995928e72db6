using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keys particle prefabs by their asset name, so each prefab name must be unique and must match the
/// name passed to GetPFX and RecyclePFX.
/// </summary>
public class PFXManager : MonoBehaviour
{
    [SerializeField]
    GameObject[] pfxPrefabs = null;

    [SerializeField]
    Transform storageContainer = null;

    Dictionary<string, GameObject> pfxPrefabsDict;
    Dictionary<string, RecycleStack> recycleStacks;

    public void Init()
    {
        // create my dictionary of particle prefabs and a recycle stack for each of them
        pfxPrefabsDict = new Dictionary<string, GameObject>();
        recycleStacks = new Dictionary<string, RecycleStack>();

        for (int i = 0; i < pfxPrefabs.Length; i++)
        {
            // A second prefab with the same name is logged and skipped, so only the first one is
            // ever spawned for that key.
            string key = pfxPrefabs[i].name;

            if (pfxPrefabsDict.ContainsKey(key))
            {
                Debug.LogError("Trying to add multiple keys with the same entry to pfxPrefabsDict. Key being added is: " + key);
            }
            else
            {
                pfxPrefabsDict.Add(key, pfxPrefabs[i]);
                recycleStacks.Add(key, new RecycleStack());
            }
        }
    }

    /// <summary>
    /// Retrieves or creates a pfx with the specific key value
    /// </summary>
    /// <param name="_pfxName">pfx name to lookup in the prefab dict, then based on that name it will use that prefab to spawn them</param>
    public bool GetPFX(string _pfxName, out ParticleSystem _particleSystem)
    {
        // Returns false with a null out value for a null, empty or unregistered name, so callers
        // must check the result before using the system.
        if (string.IsNullOrEmpty(_pfxName) || !recycleStacks.ContainsKey(_pfxName) || !pfxPrefabsDict.ContainsKey(_pfxName))
        {
            _particleSystem = null;
            return false;
        }
        else
        {
            GameObject getGo = recycleStacks[_pfxName].RetrieveOrCreate(pfxPrefabsDict[_pfxName], true);
            // The instance is renamed to the prefab name because RecyclePFX finds its stack by the
            // object's name.
            getGo.name = pfxPrefabsDict[_pfxName].name;

            _particleSystem = getGo.GetComponent<ParticleSystem>();

            if (_particleSystem)
            {
                return true;
            }
            else
            {
                Debug.LogError("ParticleSystem Component doesn't exist on gameobject: " + getGo.name);
                return false;
            }
        }
    }

    public void RecyclePFX(ParticleSystem _pfxObject)
    {
        // The lookup uses the object's current name, so renaming a spawned effect stops it from
        // being recycled.
        string pfxName = _pfxObject.name;
        if (!recycleStacks.ContainsKey(pfxName) || !pfxPrefabsDict.ContainsKey(pfxName))
        {
            Debug.LogError("PFX name: " + pfxName + " is not present in recycleStacks or pfxPrefabsDict, but is trying to be recycled");
        }
        else
        {
            recycleStacks[pfxName].Recycle(_pfxObject.gameObject);
            // The effect is moved under the storage container after recycling, with
            // worldPositionStays false, so its local transform is kept.
            _pfxObject.gameObject.transform.SetParent(storageContainer, false);
        }
    }

    /// <summary>
    /// Empties every recycle stack before unloading, so the pooled instances no longer hold the
    /// assets that UnloadUnusedAssets frees.
    /// </summary>
    public void ClearCachedPFX()
    {
        // remove all stored pfx
        foreach (var recycle in recycleStacks.Values)
        {
            recycle.Empty();
        }

        // unload all unused assets to free up ram
        Resources.UnloadUnusedAssets();
    }
}
