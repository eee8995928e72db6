/*
 * Serializable pairing of a particle system with whether stopping it should also clear it.
 */
using UnityEngine;

[System.Serializable]
public class AeroplanePFX
{
    public ParticleSystem pfx;
    public bool shouldClearOnStop;
}
