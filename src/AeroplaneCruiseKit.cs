/*
 * Kit subtype holding the transforms that move as parallaxing objects.
 */
using UnityEngine;

public class AeroplaneCruiseKit : Kit
{
    public Transform[] parallaxingKitObjects;
}
