using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A character prefab's own reactions to its death and respawn in a mini-game.
/// </summary>
public class OnCharacterDeath : MonoBehaviour
{
	public UnityEvent onCharacterDead = new UnityEvent();
	public UnityEvent onCharacterRespawned = new UnityEvent();
}
