/*
 * Sizes this highlight to match a locator's RectTransform, then makes it track the locator's
 * position and rotation with no offset through the assigned follow script.
 */
using UnityEngine;

public class UI_FTUEHighlight : MonoBehaviour
{
    [SerializeField]StickToOtherTransformsPosition followScript = null;
    [SerializeField]RectTransform rectTransform = null;

    public void Init(RectTransform _highlightLocator)
    {
        rectTransform.sizeDelta = _highlightLocator.sizeDelta;

        Follow(_highlightLocator);
    }

    public void Follow(Transform _centralLocator)
    {
        if (followScript)
        {
            followScript.Follow(_centralLocator, Vector3.zero);
        }
    }
}
