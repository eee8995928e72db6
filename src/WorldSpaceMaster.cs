/*
 * Holds the scene's minigames and the map manager, exposes the manager read-only and passes Init
 * on to it.
 */
using UnityEngine;

public class WorldSpaceMaster : MonoBehaviour
{
    public MiniGame[] minigames;

    #region Inspector variables
    [SerializeField]
    private MapManager mapManager;
    #endregion

    #region Public properties
    public MapManager MapManager
    {
        get
        {
            return mapManager;
        }
    }
    #endregion
    
    #region Public methods
    public void Init()
    {
        this.MapManager.Init();
    }
    #endregion
}
