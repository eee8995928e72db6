/*
 * Base for map character parts whose look changes when locked; each subclass supplies SetLocked.
 */
using UnityEngine;

public abstract class CharacterMapMaterialHandler : MonoBehaviour 
{
    public Renderer objectRenderer;

    public abstract void SetLocked();
}
