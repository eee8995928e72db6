/*
 * Tags a UI object with the FTUE button it maps to, plus optional highlight and arrow locators.
 */
using UnityEngine;

public class UI_FTUEMapButton : MonoBehaviour
{
    [Header("Optional Locators, if blank it will use this objects pivot as locator")]
    public RectTransform highlightLocator;
    public RectTransform arrowLocator;

    public FTUEManager.FTUEButtons buttonToMap = FTUEManager.FTUEButtons.None;
}
