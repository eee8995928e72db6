/*
 * Declares no members of its own, so all behaviour comes from KitManager.
 */
using UnityEngine;

public class PyramidRunKitManager : KitManager
{
    #region Serialized Fields
    
    #endregion

    #region Fields


    #endregion
}
