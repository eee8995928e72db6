using UnityEngine;

/// <summary>
/// A character shadow prefab and the mini-game it is for.
/// </summary>
public class CharacterShadowMap : MonoBehaviour
{
	public MiniGameType miniGame;
}
