using UnityEngine;

/// <summary>
/// Shows or hides a panel through its animator's "On" bool.
/// </summary>
public class AnimToggle : MonoBehaviour
{
	public Animator animator;

	public void Toggle(bool _state)
	{
		animator.SetBool("On", _state);
	}
}
