/*
 * Starts the named animation at a random normalized time between 0 and 1, so copies of one object
 * don't animate in step.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class RandomAnimDelay : MonoBehaviour
{
    [SerializeField]
    private string animName;
    [SerializeField]
    private int layer;

    private Animator animator;

    private void Awake()
    {
        this.animator = this.GetComponent<Animator>();
        this.animator.Play(this.animName, this.layer, Random.value);
    }
}
