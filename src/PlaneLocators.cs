/*
 * Serializable bundle of references to an aeroplane's root, propeller, rigidbody and character
 * locator.
 */
using UnityEngine;

[System.Serializable]
public class PlaneLocators
{
    public Transform root;
    public Transform propellerTrans;
    public Rigidbody planeRigidbody;
    public Transform characterLocatorTrans;
}
