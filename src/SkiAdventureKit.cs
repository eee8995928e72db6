/*
 * Kit that lists the flag gate spots the kit manager fills on load.
 */
using UnityEngine;

public class SkiAdventureKit : Kit
{
    public SkiAdventureFlagLocator[] flagLocators;
}
