/*
 * Builds an endless track from kit prefabs laid end to end. LoadFirstKits places a start kit at
 * kitStart, rebuilds a pool holding one inactive instance of every difficulty prefab, then chains
 * initialKitsToSpawn more kits, each connected to the previous kit's end point. PlayerReachedKit
 * takes the reached kit's index and tops the track up one kit per frame. Once that index passes
 * kitsToKeepBehind, each new kit also unloads the oldest one. Difficulty follows the current
 * score, unloaded kits go back to a per-difficulty pool, and coin pickups come from a separate
 * recycle stack.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class KitManager : MonoBehaviour
{
    [Header("Settings")]
    [SerializeField]
    private int initialKitsToSpawn;
    [SerializeField]
    private int kitsToKeepBehind = 2;
    /// <summary>
    /// Minimum gap between the next kit index and the kit the player just reached; UnloadOldKits
    /// spawns kits until the gap is met.
    /// </summary>
    [SerializeField]
    private int kitsToKeepInfront;

    [Header("References")]
    [SerializeField]
    private Transform kitStart;
    public ObstaclePoolManager obstaclePoolManager;
    public GameObject coinPrefab;

    [Header("Difficulty Ranges")]
    [SerializeField]
    [SingleLineClamp("Score range that very easy kits can spawn in", 0, int.MaxValue)]
    protected RangeOfIntegers veryEasyRange;
    [SerializeField]
    [SingleLineClamp("Score range that easy kits can spawn in", 0, int.MaxValue)]
    protected RangeOfIntegers easyRange;
    [SerializeField]
    [SingleLineClamp("Score range that medium kits can spawn in", 0, int.MaxValue)]
    protected RangeOfIntegers mediumRange;
    [SerializeField]
    [SingleLineClamp("Score range that hard kits can spawn in", 0, int.MaxValue)]
    protected RangeOfIntegers hardRange;

    [Header("Kits")]
    [SerializeField]
    protected GameObject debugKit;
    [SerializeField]
    protected GameObject startKitPrefab;
    [SerializeField]
    protected GameObject[] veryEasyKitPrefabs;
    [SerializeField]
    protected GameObject[] easyKitPrefabs;
    [SerializeField]
    protected GameObject[] mediumKitPrefabs;
    [SerializeField]
    protected GameObject[] hardKitPrefabs;

    /// <summary>
    /// Filled on the first LoadFirstKits and keyed by difficulty. unspawnedKits holds inactive
    /// pooled instances and spawnedKits holds those in use; a pooled kit moves between the two
    /// lists and sits in at most one.
    /// </summary>
    private Dictionary<KitDifficulty, GameObject[]> kitPrefabs = new Dictionary<KitDifficulty, GameObject[]>();
    private Dictionary<KitDifficulty, List<Kit>> unspawnedKits = new Dictionary<KitDifficulty, List<Kit>>();
    private Dictionary<KitDifficulty, List<Kit>> spawnedKits = new Dictionary<KitDifficulty, List<Kit>>();
    /// <summary>
    /// Live kits in spawn order, so Dequeue yields the oldest kit still placed.
    /// </summary>
    private Queue<Kit> activeKits = new Queue<Kit>();
    /// <summary>
    /// Holds the index the next spawned kit will receive, which equals the number of kits spawned
    /// since LoadFirstKits reset it.
    /// </summary>
    private int mostRecentlySpawnedKit = 0;
    /// <summary>
    /// End transform of the newest kit; the next kit is connected to it.
    /// </summary>
    private Transform lastEndPoint = null;

    private RecycleStack tokenRecycleStack = new RecycleStack();

    /// <summary>
    /// A delegate for when a new kit is spawned. Use this is you want to hook into the spawning of kits
    /// </summary>
    public Action<Kit> OnKitSpawned;
    /// <summary>
    /// A delegate for when a kit is de-spawned (after the player has finished with it). Use this if you want to hook into the de-spawning of kits
    /// </summary>
    public Action<Kit> OnKitDespawn;

    public bool HasPassedStartKit { get { return playerPassedStartKit; } }
    /// <summary>
    /// Stays false from LoadFirstKits until PlayerReachedKit is first called.
    /// </summary>
    private bool playerPassedStartKit = false;

    public void OnDisable()
    {
        // UnloadAllKits dereferences obstaclePoolManager, so it must be assigned for disabling to
        // succeed.
        UnloadAllKits();
    }

    public void LoadFirstKits()
    {
        //Keep track of this, so we don't have to do .Count (List) each time we want to know how many kits we've made
        mostRecentlySpawnedKit = 0;

        playerPassedStartKit = false;

        //Create the kit
        Kit newKit = Instantiate<GameObject>(startKitPrefab).GetComponent<Kit>();
        newKit.transform.SetParent(transform, false);
        newKit.ConnectToPreviousKit(kitStart);

        //Spawn kit into pool
        newKit.Spawn(this, mostRecentlySpawnedKit++);
        // The start kit was spawned with index 0, leaving the counter at 1; its end point anchors
        // the first generated kit.
        lastEndPoint = newKit.GetEndPos();

        activeKits.Enqueue(newKit);

        // True only on the first call; later calls reuse the dictionaries, and their Add would
        // throw on the duplicate keys.
        if (unspawnedKits.Count == 0)
        {
            //Setup prefab dictionary
            kitPrefabs.Add(KitDifficulty.VeryEasy, veryEasyKitPrefabs);
            kitPrefabs.Add(KitDifficulty.Easy, easyKitPrefabs);
            kitPrefabs.Add(KitDifficulty.Medium, mediumKitPrefabs);
            kitPrefabs.Add(KitDifficulty.Hard, hardKitPrefabs);

            //Setup unspawnedKits dictionary
            unspawnedKits.Add(KitDifficulty.VeryEasy, new List<Kit>());
            unspawnedKits.Add(KitDifficulty.Easy, new List<Kit>());
            unspawnedKits.Add(KitDifficulty.Medium, new List<Kit>());
            unspawnedKits.Add(KitDifficulty.Hard, new List<Kit>());

            //Setup spawnedKits dictionary
            spawnedKits.Add(KitDifficulty.VeryEasy, new List<Kit>());
            spawnedKits.Add(KitDifficulty.Easy, new List<Kit>());
            spawnedKits.Add(KitDifficulty.Medium, new List<Kit>());
            spawnedKits.Add(KitDifficulty.Hard, new List<Kit>());
        }

        // Walks difficulties by casting 0..Count-1 to KitDifficulty, so the four keys added above
        // must be the enum values 0 to 3, or the indexer throws KeyNotFoundException.
        for (int i = 0; i < unspawnedKits.Count; i++)
        {
            if (spawnedKits[(KitDifficulty)i].Count > 0)
            {
                for (int x = 0; x < spawnedKits[(KitDifficulty)i].Count; x++)
                {
                    spawnedKits[(KitDifficulty)i][x].DeSpawn();
                    // Destroy is deferred to the end of the frame, so the list can still be
                    // iterated here and cleared afterwards.
                    Destroy(spawnedKits[(KitDifficulty)i][x].gameObject);
                }
            }
            spawnedKits[(KitDifficulty)i].Clear();

            if (unspawnedKits[(KitDifficulty)i].Count > 0)
            {
                for (int x = 0; x < unspawnedKits[(KitDifficulty)i].Count; x++)
                {
                    // Kits destroyed by UnloadAllKits stay in this list; Unity's overloaded ==
                    // makes a destroyed object compare equal to null, so such entries are skipped.
                    if (unspawnedKits[(KitDifficulty)i] != null && unspawnedKits[(KitDifficulty)i][x] != null)
                    {
                        Destroy(unspawnedKits[(KitDifficulty)i][x].gameObject);
                    }
                }
            }
            unspawnedKits[(KitDifficulty)i].Clear();

            // Refills the pool with exactly one inactive instance per prefab of this difficulty.
            for (int x = 0; x < kitPrefabs[(KitDifficulty)i].Length; x++)
            {
                unspawnedKits[(KitDifficulty)i].Add(Instantiate<Kit>(kitPrefabs[(KitDifficulty)i][x].GetComponent<Kit>()));
                unspawnedKits[(KitDifficulty)i][x].gameObject.SetActive(false);
            }
        }

        if (OnKitSpawned != null)
        {
            OnKitSpawned(newKit);
        }

        //Create initial kits
        for (int i = 0; i < initialKitsToSpawn; i++)
        {
            // Passing false keeps the start kit while the initial run is built.
            LoadNextKit(false);
        }
    }

    public void LoadNextKit(bool _removeLast = true)
    {
        if (_removeLast)
        {
            // Dequeue throws on an empty queue, so removal needs at least one active kit.
            UnLoadKit(activeKits.Dequeue());
        }

        Kit newKit = LoadKit();

        newKit.transform.SetParent(transform, false);
        newKit.ConnectToPreviousKit(lastEndPoint);

        //Spawn kit into pool
        newKit.Spawn(this, mostRecentlySpawnedKit++);
        // Each call advances the index counter and the anchor, so kits chain end to end in spawn
        // order.
        lastEndPoint = newKit.GetEndPos();

        activeKits.Enqueue(newKit);

        if (OnKitSpawned != null)
        {
            OnKitSpawned(newKit);
        }
    }

    /// <summary>
    /// Choice order: a debug kit always wins, then a copy of the start kit while the score is below
    /// veryEasyRange.Min, otherwise a random difficulty whose inclusive range holds the score.
    /// </summary>
    public virtual Kit LoadKit()
    {
        int currentScore = Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore);

        if (debugKit != null)
        {
            return Instantiate<GameObject>(debugKit).GetComponent<Kit>();
        }

        if (currentScore < veryEasyRange.Min)
        {
            return Instantiate<GameObject>(startKitPrefab).GetComponent<Kit>();
        }

        // Hard is the fallback when no range contains the score, for example a score in a gap
        // between ranges.
        KitDifficulty difficulty = KitDifficulty.Hard;

        List<KitDifficulty> availableDifficulties = new List<KitDifficulty>();

        if (veryEasyRange.IsWithinInclusive(currentScore))
        {
            availableDifficulties.Add(KitDifficulty.VeryEasy);
        }
        if (easyRange.IsWithinInclusive(currentScore))
        {
            availableDifficulties.Add(KitDifficulty.Easy);
        }
        if (mediumRange.IsWithinInclusive(currentScore))
        {
            availableDifficulties.Add(KitDifficulty.Medium);
        }
        if (hardRange.IsWithinInclusive(currentScore))
        {
            availableDifficulties.Add(KitDifficulty.Hard);
        }

        // Ranges may overlap, and each matching difficulty is equally likely. Example: score 150
        // with veryEasy 0-100, easy 50-200 and medium 150-400 gives Easy or Medium at 50% each,
        // since the integer Random.Range excludes its maximum.
        if (availableDifficulties.Count > 0)
        {
            difficulty = availableDifficulties[UnityEngine.Random.Range(0, availableDifficulties.Count)];
        }

        return SpawnRandomKit(difficulty);
    }

    /// <summary>
    /// Takes a random free pooled instance when one exists. Otherwise it clones a random prefab;
    /// the clone also joins spawnedKits, so it is pooled on unload and the pool grows beyond one
    /// instance per prefab.
    /// </summary>
    private Kit SpawnRandomKit(KitDifficulty _kitDifficulty)
    {
        Kit spawnedKit;
        if (unspawnedKits[_kitDifficulty].Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, unspawnedKits[_kitDifficulty].Count);
            spawnedKit = unspawnedKits[_kitDifficulty][randomIndex];
            unspawnedKits[_kitDifficulty].Remove(spawnedKit);
            spawnedKits[_kitDifficulty].Add(spawnedKit);
        }
        else
        {
            spawnedKit = Instantiate<GameObject>(kitPrefabs[_kitDifficulty][UnityEngine.Random.Range(0, kitPrefabs[_kitDifficulty].Length)]).GetComponent<Kit>();
            spawnedKits[_kitDifficulty].Add(spawnedKit);
        }
        // Pooled instances are stored inactive and must be reactivated before use.
        spawnedKit.gameObject.SetActive(true);

        return spawnedKit;
    }

    /// <summary>
    /// Despawns kits then recycles them for later use
    /// </summary>
    /// <param name="_kit"></param>
    public virtual void UnLoadKit(Kit _kit)
    {
        // Listeners get the kit before it is moved, despawned and deactivated.
        if (OnKitDespawn != null)
        {
            OnKitDespawn(_kit);
        }

        _kit.transform.position = UnityUtil.V3One * 100000f;
        _kit.DeSpawn();

        // Moves the kit from spawned to unspawned for its difficulty; start and debug kits are in
        // neither list, so they are destroyed once deactivated.
        bool isPooled = false;
        for(int i = 0; i < spawnedKits.Count; i++)
        {
            if(spawnedKits[(KitDifficulty)i].Contains(_kit))
            {
                unspawnedKits[(KitDifficulty)i].Add(_kit);
                spawnedKits[(KitDifficulty)i].Remove(_kit);
                isPooled = true;
            }
        }

        _kit.gameObject.SetActive(false);

        if (!isPooled)
        {
            Destroy(_kit.gameObject);
        }
    }

    public void UnloadAllKits()
    {
        // Obstacles are bulk-recycled here only when the pool manager is not already recycling
        // them on each kit despawn.
        if (!obstaclePoolManager.recycleObstaclesOnKitDespawn)
        {
            obstaclePoolManager.RecycleAll();
        }

        while (activeKits.Count > 0)
        {
            Kit k = activeKits.Dequeue();
            UnLoadKit(k);
            // UnLoadKit returns most kits to the pool, but this Destroy removes them anyway, which
            // leaves destroyed entries in unspawnedKits for LoadFirstKits to skip.
            Destroy(k.gameObject);
        }

        // Also empties the coin stack used by GetPickup and RecyclePickup.
        tokenRecycleStack.Empty();

        //Force a garbage collect
        for (int i = 0; i < 7; i++)
            System.GC.Collect();
    }

    /// <summary>
    /// More of an emergency function if the kits get completely lost
    /// </summary>
    public void ResetKitManager()
    {
        // Everything is torn down first, so the start kit and pools are rebuilt from an empty
        // track.
        UnloadAllKits();
        LoadFirstKits();
    }

    public void PlayerReachedKit(int _kitIndex)
    {
        //NOTE: To stop obstacles from spawning on the start kit
        playerPassedStartKit = true;

        StartCoroutine(UnloadOldKits(_kitIndex));
    }

    private IEnumerator UnloadOldKits(int _kitIndex)
    {
        // Example: start kit 0 plus four initial kits leave the counter at 5. Reaching kit 2 gives
        // 3 remaining, so with kitsToKeepInfront 5, kits 5 and 6 are added over two frames. With
        // kitsToKeepBehind 2, none is removed because 2 > 2 is false.
        int kitsRemaining = (mostRecentlySpawnedKit - _kitIndex);
        while (kitsRemaining < kitsToKeepInfront)
        {
            yield return null; //Just to give things a little time

            //Load next kit
            LoadNextKit(_kitIndex > kitsToKeepBehind);

            kitsRemaining = (mostRecentlySpawnedKit - _kitIndex);
        }
    }

    public GameObject GetPickup()
    {
        return tokenRecycleStack.RetrieveOrCreate(coinPrefab, true); //Needs to be enabled to recycle correctly
    }

    public void RecyclePickup(GameObject _pickup)
    {
        tokenRecycleStack.Recycle(_pickup);
    }
}
