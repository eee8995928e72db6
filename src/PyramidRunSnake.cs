/*
 * Plays a snake that leaps onto the runner: StartAttacking moves a bone under the minigame's snake
 * attach point, Update blends it onto that point over jumpTime and then holds it there, and
 * ResetSnake returns it to its original parent and pose.
 */
using UnityEngine;

public class PyramidRunSnake : MonoBehaviour
{
    [SerializeField]
    private float jumpTime;

    [SerializeField]
    private Transform boneToMove;

    [SerializeField]
    private GameObject meshToTurnOff;

    [SerializeField]
    private Animator animator;

    private Transform originalParent;

    private float timeAttacking;

    private Vector3 startPos;
    private Quaternion startRot;

    private Quaternion lerpStartRot;
    private Vector3 lerpStartPos;

    private bool isAttacking;
    private bool isAttached;

    /// <summary>
    /// The original parent and local pose are cached once here so ResetSnake can restore them
    /// later.
    /// </summary>
    private void Start()
    {
        originalParent = boneToMove.parent;

        startPos = boneToMove.localPosition;
        startRot = boneToMove.localRotation;
    }

    private void Update()
    {
        if (isAttacking)
        {
            timeAttacking += Time.deltaTime;

            // Lerp clamps the fraction at 1; with jumpTime 0.5, after 0.25 seconds the bone is
            // halfway to the attach point's origin.
            boneToMove.transform.localPosition = Vector3.Lerp(lerpStartPos, Vector3.zero, timeAttacking / jumpTime);
            boneToMove.transform.localRotation = Quaternion.Lerp(lerpStartRot, Quaternion.identity, timeAttacking / jumpTime);

            if (timeAttacking >= jumpTime)
            {
                isAttacking = false;
                isAttached = true;
            }
        }

        else if (isAttached)
        {
            // Once attached, the bone is pinned to the attach point's origin every frame.
            boneToMove.transform.localPosition = Vector3.zero;
            boneToMove.transform.localRotation = Quaternion.identity;
        }
    }

    public void StartAttacking()
    {
        if (isAttached == false && isAttacking == false)
        {
            // Reparenting with worldPositionStays keeps the bone where it is in the world, so its
            // new local pose is the offset the leap starts from.
            boneToMove.SetParent((ManagersMaster.MinigameManager.CurrentMiniGame as PyramidRunMiniGame).SnakeAttachPoint, true);

            lerpStartPos = boneToMove.transform.localPosition;
            lerpStartRot = boneToMove.transform.localRotation;

            // Each leap is timed from its own start, also after a ResetSnake.
            timeAttacking = 0f;
            isAttacking = true;
            meshToTurnOff.SetActive(false);
            // The animator is switched off so it no longer drives the bone while code moves it.
            animator.enabled = false;
        }
    }

    public void ResetSnake()
    {
        // Without worldPositionStays the cached local pose applies directly under the original
        // parent.
        boneToMove.SetParent(originalParent, false);

        boneToMove.transform.localPosition = startPos;
        boneToMove.transform.localRotation = startRot;

        lerpStartPos = Vector3.zero;
        lerpStartRot = Quaternion.identity;

        isAttached = false;
        isAttacking = false;

        meshToTurnOff.SetActive(true);
        animator.enabled = true;
    }
}
