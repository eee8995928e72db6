using UnityEngine;

/// <summary>
/// Start and Update have empty bodies, so this component adds no behaviour.
/// </summary>
public class WormHoleObstacleNotifier : MonoBehaviour
{
    #region Methods

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    #endregion

    #region Fields
    #endregion

}
