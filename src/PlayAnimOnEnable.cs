/*
 * Fires an animator trigger a set delay after each enable. With playOnlyOnce, once the trigger has
 * fired, later enables jump straight to the idle state instead.
 */
using UnityEngine;
using System.Collections;

public class PlayAnimOnEnable : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private string trigger;
    [SerializeField]
    private string idle;
    [SerializeField]
    private bool playOnlyOnce;
    [SerializeField]
    private float delay;

    private bool playOnlyOnceTracker;

    private void OnEnable()
    {
        // The flag is set only after the delayed trigger has actually fired, so an enable that
        // never got that far plays the trigger again next time.
        if (playOnlyOnceTracker && playOnlyOnce)
        {
            animator.Play(idle, 0, 0f);
        }
        else
        {
            StartCoroutine(PlayTriggerAfterDelay(delay));
        }
    }

    private IEnumerator PlayTriggerAfterDelay(float _delay)
    {
        yield return new WaitForSeconds(_delay);
        animator.SetTrigger(trigger);
        playOnlyOnceTracker = true;
    }
}
