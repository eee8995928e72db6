using UnityEngine;

/// <summary>
/// One slot of a character carousel: the character's art and its shadow.
/// </summary>
public class UI_CharacterScrollContainer : MonoBehaviour
{
	public enum State
	{
		Active,
		ForceDisable
	}

	public Transform artContainer;
	public Transform shadow;

	/// <summary>
	/// ForceDisable hides the slot's character whatever the scroll position; Active shows it again.
	/// </summary>
	public void SetState(State _state)
	{
		artContainer.gameObject.SetActive(_state == State.Active);
	}
}
