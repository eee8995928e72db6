/*
 * Runs a sliding bean obstacle: on spawn it samples a sideways speed from the current score, finds
 * its ragdoll and records the collider's start position. Each frame it moves the collider left or
 * right in world space, OnReset puts it back, and OnHit hides the shadow, throws the ragdoll and
 * plays a sound.
 */
using UnityEngine;

public class SkiAdventureBeanObstacle : Obstacle
{
    private enum Direction { Left, Right }

    [Header("Bean Settings")]
    [SerializeField]
    private Direction directionToTravel;

    [SerializeField]
    private AnimationCurve speedFromScore;

    [SerializeField]
    private Transform colliderTransform;

    [SerializeField]
    private Transform artParent;

    [SerializeField]
    private GameObject shadow;

    private float speed;

    private Vector3 colliderStartPos;

    [System.NonSerialized]
    public CharacterRagdoll ragdoll;

    public override void Update()
    {
        base.Update();

        switch(directionToTravel)
        {
            case Direction.Left:
                // Speed is in units per second, scaled by frame time; left travel negates the
                // right vector.
                colliderTransform.Translate(UnityUtil.V3Right * -1 * speed * Time.deltaTime, Space.World);
                break;

            case Direction.Right:
                colliderTransform.Translate(UnityUtil.V3Right * speed * Time.deltaTime, Space.World);
                break;
        }
    }

    public override void OnSpawn()
    {
        base.OnSpawn();

        // Speed is read once per spawn, so a score change during the obstacle's life does not
        // alter it.
        speed = speedFromScore.Evaluate(Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore));

        ragdoll = GetComponentInChildren<CharacterRagdoll>();

        if (ragdoll)
        {
            ragdoll.Init(ManagersMaster.MinigameManager.CurrentMiniGame, false, RigidbodyInterpolation.None);
        }

        // OnReset restores this position, so it relies on OnSpawn having run first.
        colliderStartPos = colliderTransform.localPosition;

        if (shadow)
        {
            shadow.SetActive(true);
        }
    }

    public override void OnReset()
    {
        base.OnReset();

        if (ragdoll)
        {
            ragdoll.ResetRagdoll();
        }

        colliderTransform.localPosition = colliderStartPos;
    }

    public void OnHit()
    {
        if (shadow)
        {
            shadow.SetActive(false);
        }

        if (ragdoll)
        {
            ragdoll.ActivateRagdoll((UnityUtil.V3Up - UnityUtil.V3Forward) * 750, false);
        }

        AudioController.Play("Ski_Penguin_Hit");
    }
}
