/*
 * On lock, puts the inspector-assigned locked material on the renderer as its shared material.
 */
using UnityEngine;

public class CharacterMapBodyHandler : CharacterMapMaterialHandler
{
    [SerializeField]
    Material lockedMaterial;

    public override void SetLocked()
    {
        objectRenderer.sharedMaterial = lockedMaterial;
    }
}
