/*
 * Marks a hierarchy object with a locator ID so CharacterLocators can find it.
 */
using UnityEngine;


[ExecuteInEditMode]
public class CharacterLocatorNotifier : MonoBehaviour
{
	public NodeLocator locatorID;
}
