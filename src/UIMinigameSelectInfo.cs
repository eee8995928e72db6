/*
 * Holds an inspector-set popup ID and has no behaviour of its own.
 */
using UnityEngine;

public class UIMinigameSelectInfo : MonoBehaviour
{
    [SerializeField]
    private PopupWindowContainer.PopupIDs popupID;
}
