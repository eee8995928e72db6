/*
 * Base behaviour for pooled obstacles. It fires animator triggers from a list of loops in turn,
 * marks itself cleared once a pyramid-run player passes it, and restores its state and parent when
 * recycled. It also offers viewport tests that subclasses use to decide when to recycle.
 * Level-editor data classes derive from EditorObstacleData, and GetObstacleDataype picks which one
 * a type uses.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public abstract class EditorObstacleData
{
    protected EditorObstacleData()
    {
    }
}
[System.Serializable]
public class OtherDeathTypeCollider
{
    public ObstacleType type;
    public Collider collider;
}
public class Obstacle : MonoBehaviour
{
    [Header("Generic Obstacle Data"), Space(5f)]
    public ObstacleType type;
    [SerializeField] private ObstacleTrigger[] triggers;
    /// <summary>
    /// The colliders listed here are switched off by both DisableUntilReset and OnReset.
    /// </summary>
    public OtherDeathTypeCollider[] otherDeathTypeColliders;
    [SerializeField] private ObstacleLoopParams[] loops;

    public bool shouldAttachToLocator;
    private Camera cam;
    private Transform cachedTransform;
    private int currentLoop;
    [System.NonSerialized]
    public bool nonCollidable;

    public UnityEvent OnPlayerKill;
    [SerializeField] private UnityEvent onReset;
    [Header("Recycling"), Space(5f)]
    public CameraTypes cameraToUse = CameraTypes.SpaceDriftMiniGame;
    /// <summary>
    /// These bounds are in viewport space, where 0 and 1 are the screen edges, so the defaults
    /// leave a tenth of the screen as margin on every side.
    /// </summary>
    [SerializeField] protected float topBound = 1.1f;
    [SerializeField] protected float bottomBound = -0.1f;
    [SerializeField] protected float rightBound = 1.1f;
    [SerializeField] protected float leftBound = -0.1f;

    private Vector3 currentPosition = UnityUtil.V3Zero;
    public bool Cleared { get; private set; }

    #region ShouldUpdateLoops

    private bool shouldUpdateLoops = true;
    public bool ShouldUpdateLoops
    {
        get { return shouldUpdateLoops; }
        set { shouldUpdateLoops = value; }
    }

    #endregion

    #region Cam

    /// <summary>
    /// The camera is looked up from ManagersMaster by cameraToUse on first use and cached after
    /// that.
    /// </summary>
    private Camera Cam
    {
        get
        {
            if (cam == null)
                cam = ManagersMaster.GetCamera(this.cameraToUse);
            return this.cam;
        }
    }

    #endregion

    #region cachedTransform

    protected Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
                cachedTransform = transform;
            return this.cachedTransform;
        }

        set { cachedTransform = value; }
    }

    #endregion

    #region Loops

    public virtual void Update()
    {
        // if we should update loops (and we have some)
        if (ShouldUpdateLoops && loops.Length > 0)
        {
            // update the loop at the current index and if it returns true move onto the next loop, if that puts us
            // at the end of our loops then wrap around again
            if (loops[currentLoop].Update())
            {
                // Only the current loop counts down, so loops fire one after another rather than
                // together. Calling Update on the array element changes the stored struct itself,
                // so each countdown persists between frames.
                currentLoop++;
                if (currentLoop >= loops.Length)
                {
                    currentLoop = 0;
                }
            }
        }

	    // This is null unless the current mini game is a PyramidRunMiniGame, so the cleared check
	    // runs only in that game.
	    var pyramidRunMinigame = ManagersMaster.MinigameManager.CurrentMiniGame as PyramidRunMiniGame;
		if ( !Cleared && pyramidRunMinigame )
	    {
		    // Cleared is set once the player's x passes this obstacle's x while the game is
		    // running. It stays set until OnReset, so ObstacleCleared is reported once per use.
		    if ( pyramidRunMinigame.player.position.x > transform.position.x && pyramidRunMinigame.Running )
		    {
			    Cleared = true;
			    pyramidRunMinigame.ObstacleCleared();
		    }
	    }
    }

	public void DisableUntilReset()
    {
        for (int i = 0; i < otherDeathTypeColliders.Length; i++)
        {
            otherDeathTypeColliders[i].collider.enabled = false;
        }
        nonCollidable = true;
    }

    public virtual void OnReset()
    {
        for (int i = 0; i < triggers.Length; i++)
        {
            triggers[i].OnReset();
        }

        Cleared = false;

        onReset.Invoke();

        nonCollidable = false;

        // After a reset the extra death colliders are left disabled, as after DisableUntilReset;
        // only nonCollidable differs between the two.
        for (int i = 0; i < otherDeathTypeColliders.Length; i++)
        {
            otherDeathTypeColliders[i].collider.enabled = false;
        }

        if (shouldAttachToLocator)
        {
            CachedTransform.SetParent(ManagersMaster.MinigameManager.CurrentMiniGame.kitManager.obstaclePoolManager.CachedTransform);
        }

        if (GetComponent<ObstacleAudioTrigger>())
        {
            GetComponent<ObstacleAudioTrigger>().OnDeSpawn();
        }

    }

    #endregion

    #region Gizmos

    private void OnDrawGizmos()
    {
        DrawGizmos(transform.position);
    }

    public void DrawGizmos()
    {
        DrawGizmos(transform.position);
    }

    public virtual void DrawGizmos(Vector3 _startPos)
    {
        Gizmos.color = Color.yellow;
        // Each mesh is drawn at the start position without its child offset. Box colliders are
        // drawn unrotated, at their local position plus center and at their unscaled size.
        MeshFilter[] meshes = GetComponentsInChildren<MeshFilter>();

        for (int i = 0; i < meshes.Length; i++)
        {
            Gizmos.DrawMesh(meshes[i].sharedMesh, _startPos, meshes[i].transform.rotation, transform.lossyScale);
        }

        Gizmos.color = new Color(0f, 1f, 0f, 0.2f);
        BoxCollider[] colliders = GetComponentsInChildren<BoxCollider>();

        for (int i = 0; i < colliders.Length; i++)
        {
            Gizmos.DrawWireCube(_startPos + colliders[i].transform.localPosition + colliders[i].center,
                colliders[i].size);
        }
    }

    public virtual void DrawGizmos(Vector3 _startPos, Vector3 locatorScale)
    {
        Gizmos.color = Color.yellow;
        MeshFilter[] meshes = GetComponentsInChildren<MeshFilter>();

        for (int i = 0; i < meshes.Length; i++)
        {
            // Obstacles attached to a locator preview at the locator's scale instead of their own
            // world scale.
            if (shouldAttachToLocator)
            {
                Gizmos.DrawMesh(meshes[i].sharedMesh, _startPos, meshes[i].transform.rotation, locatorScale);
            }
            else
            {
                Gizmos.DrawMesh(meshes[i].sharedMesh, _startPos, meshes[i].transform.rotation, transform.lossyScale);
            }
        }

        Gizmos.color = new Color(0f, 1f, 0f, 0.2f);
        BoxCollider[] colliders = GetComponentsInChildren<BoxCollider>();

        for (int i = 0; i < colliders.Length; i++)
        {
            Gizmos.DrawWireCube(_startPos + colliders[i].transform.localPosition + colliders[i].center,
                colliders[i].size);
        }
    }

    #endregion

    #region Recycling

    /// <summary>
    /// Only the vertical position is tested: it returns -1 below bottomBound, 1 above topBound and
    /// 0 in between. The z is negated before projecting. With the default bounds, a viewport y of
    /// -0.2 returns -1.
    /// </summary>
    protected int IsObstacleOnScreen()
    {
        currentPosition = CachedTransform.position;
        currentPosition.z = -CachedTransform.position.z;

        Vector3 viewportPosition = Cam.WorldToViewportPoint(currentPosition);

        if (viewportPosition.y < bottomBound)
        {
            return -1;
        }
        else if (viewportPosition.y > topBound)
        {
            return 1;
        }

        return 0;
    }

    protected Vector2 GetViewportPoint()
    {
        currentPosition = CachedTransform.position;
        // Casting drops z and keeps the viewport x and y, where 0..1 covers the visible screen.
        return (Vector2)Cam.WorldToViewportPoint(currentPosition);
    }

    /// <summary>
    /// The pool's RecycleObstacle runs OnReset before the instance is stacked again.
    /// </summary>
    protected void Recycle()
    {
        if (shouldAttachToLocator)
        {
            CachedTransform.SetParent(ManagersMaster.MinigameManager.CurrentMiniGame.kitManager.obstaclePoolManager.CachedTransform);
        }
        ManagersMaster.MinigameManager.CurrentMiniGame.kitManager.obstaclePoolManager.RecycleObstacle(this);
        if (GetComponent<ObstacleAudioTrigger>())
        {
            GetComponent<ObstacleAudioTrigger>().OnDeSpawn();
        }
    }

    #endregion

    #region Generic Functions

    public virtual void SetParams(EditorObstacleData _data)
    {

    }

    public virtual void OnSpawn()
    {

    }

    #endregion

    /// <summary>
    /// Any type not listed falls back to the base EditorObstacleData.
    /// </summary>
    public static System.Type GetObstacleDataype(ObstacleType _type)
    {
        switch (_type)
        {
            case ObstacleType.Aeroplane_WindField:
                return typeof(EditorWindObstacleData);
            case ObstacleType.Aeroplane_Seagull:
            case ObstacleType.Aeroplane_Plane:
            case ObstacleType.Aeroplane_Kite:
                return typeof(MovingObstacleCurveEditorData);
            default:
                return typeof(EditorObstacleData);
        }
    }

    /// <summary>
    /// This does nothing outside a PyramidRunMiniGame.
    /// </summary>
    public void PyramidRunCameraShake()
    {
        PyramidRunMiniGame minigame = ManagersMaster.MinigameManager.CurrentMiniGame as PyramidRunMiniGame;

        if (minigame)
        {
            minigame.PlayCameraShake(0);
        }
    }
	#region SubClasses

	[System.Serializable]
    public struct ObstacleLoopParams
    {
        public Animator animator;
        public string trigger;
        [SerializeField]
        [SingleLineClamp("Seconds between triggers", 0, 100)]
        private RangeOfFloats timeBetweenTriggers;

        private float timeTilTrigger;

        /// <summary>
        /// timeTilTrigger starts at zero, so the first call fires at once. On firing, it sets the
        /// animator trigger, draws a fresh wait from timeBetweenTriggers and returns true so the
        /// owner moves on to the next loop.
        /// </summary>
        public bool Update()
        {
            timeTilTrigger -= Time.deltaTime;

            if (timeTilTrigger <= 0)
            {
                timeTilTrigger = timeBetweenTriggers.Rand();
                animator.SetTrigger(trigger);
                return true;
            }
            return false;
        }
    }

    #endregion
}
