/*
 * Fires one configured animator trigger when PlayAnim is called.
 */
using UnityEngine;
public class PlayAnimTrigger : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private string trigger;

    public void PlayAnim()
    {
        animator.SetTrigger(trigger);
    }
}
