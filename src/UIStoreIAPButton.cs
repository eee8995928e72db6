/*
 * Base for store entries: UIStore calls Refresh on each one to redraw it from the purchase state.
 */
using UnityEngine;

public abstract class UIStoreIAPButton : MonoBehaviour
{
    public abstract void Refresh();
}
