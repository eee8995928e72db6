/*
 * Drives a collectible each frame until it is collected. It keeps its shadow projected onto the
 * surface found by a raycast, and while the Magnet perk is active it pulls itself toward the
 * current minigame's player. Init resets it and Collect fires its event and stops this work.
 */
using UnityEngine;
using UnityEngine.Events;

public class Pickup : MonoBehaviour
{
    [SerializeField]
    private Transform shadow;
    [SerializeField]
    private LayerMask shadowRayMask;
    [SerializeField]
    private Vector3 shadowRayDirection = Vector3.down;
    [SerializeField]
    private AnimationCurve magnetSpeed;

    [SerializeField]
    private UnityEvent onCollect;
    [SerializeField]
    private UnityEvent onInit;

    private bool collected = false;

    private RaycastHit info = new RaycastHit();

    /// <summary>
    /// Shadow position after the last cast. It starts at Vector3.zero, so the first frame casts
    /// unless the shadow sits exactly at the origin.
    /// </summary>
    private Vector3 cachedPos = Vector3.zero;

    /// <summary>
    /// Setting collected makes Update return at once, which ends shadow and magnet handling until
    /// Init.
    /// </summary>
    public void Collect()
    {
        onCollect.Invoke();
        collected = true;
    }

    /// <summary>
    /// Clears collected and snaps the pickup to its parent's origin via localPosition, undoing any
    /// magnet movement.
    /// </summary>
    public void Init()
    {
        onInit.Invoke();
        collected = false;
        this.transform.localPosition = UnityUtil.V3Zero;
    }

    private void Update()
    {
        if(collected)
        {
            return;
        }

        if (shadow != null)
        {
            // Casts only after something has moved the shadow since it was last placed. A hit
            // within 20 units snaps the shadow to the hit point and shows it, a miss hides it, and
            // in both cases the current position is cached.
            if (shadow.position != cachedPos)
            {
                if (Physics.Raycast(transform.position, shadowRayDirection, out info, 20.0f, shadowRayMask))
                {
                    shadow.position = info.point;
                    if (!shadow.gameObject.activeInHierarchy)
                        shadow.gameObject.SetActive(true);
                }
                else
                {
                    shadow.gameObject.SetActive(false);
                }
                cachedPos = shadow.position;
            }
        }

        //Player Magnet Stuff
        float magDistance = ManagersMaster.PerkManager.GetActivePerkAmount(PerkTypes.Magnet);
        // The Magnet perk amount is the pull radius; 0 or less disables pulling.
        if (magDistance > 0.0f)
        {
            float mag = magDistance * magDistance; //Quick square magnitude
            Transform playerPoint;

            // Each case leaves Update without pulling while its player cannot move or the game is
            // not InPlay; any minigame type not listed throws on every frame the magnet is active.
            switch(ManagersMaster.MinigameManager.CurrentMiniGame.miniGameType)
            {
                case MiniGameType.PyramidRun:
                    PyramidRunMiniGame pyramidGame = ManagersMaster.MinigameManager.CurrentMiniGame as PyramidRunMiniGame;
                    if (pyramidGame.currentState == PyramidRunMiniGame.PyramidRunPlayerState.Stopped || pyramidGame.currentState == PyramidRunMiniGame.PyramidRunPlayerState.Stumbling || pyramidGame.state != MiniGameStates.InPlay)
                    {
                        return;
                    }
                    playerPoint = pyramidGame.playerArt;
                    break;
                case MiniGameType.SpaceDrift:
                    SpaceDriftMiniGame spaceDrift = ManagersMaster.MinigameManager.CurrentMiniGame as SpaceDriftMiniGame;
                    if (spaceDrift.state != MiniGameStates.InPlay || spaceDrift.GetCurrentCharacterState() == SpaceDriftMiniGame.CharacterState.NotControllable)
                    {
                        return;
                    }
                    playerPoint = spaceDrift.artContainer;
                    break;
                case MiniGameType.AeroplaneCruise:
                    AeroplaneCruiseManager aeroplaneCruiseManager = ManagersMaster.MinigameManager.CurrentMiniGame as AeroplaneCruiseManager;
                    if (aeroplaneCruiseManager.state != MiniGameStates.InPlay || aeroplaneCruiseManager.GetCurrentState() == AeroplaneCruiseManager.AeroplaneCruisePlayerState.Idle || aeroplaneCruiseManager.GetCurrentState() == AeroplaneCruiseManager.AeroplaneCruisePlayerState.Dying)
                    {
                        return;
                    }
                    playerPoint = aeroplaneCruiseManager.playerArt;
                    break;
                case MiniGameType.SkiAdventure:
                    SkiAdventureMiniGame skiAdventureMiniGame = ManagersMaster.MinigameManager.CurrentMiniGame as SkiAdventureMiniGame;
                    if (skiAdventureMiniGame.state != MiniGameStates.InPlay || skiAdventureMiniGame.GetCharacterState() == SkiAdventureMiniGame.CharacterState.Dead)
                    {
                        return;
                    }
                    playerPoint = skiAdventureMiniGame.playerArtContainer;
                    break;
                default:
                    throw new UnityException("Unhandled minigame type in Pickup.cs!");
            }

            float distanceSqr = (playerPoint.position - transform.position).sqrMagnitude;  //We don't want to include a sqrt here, it's expensive!
            if (distanceSqr < mag)
            {
                // The curve input is the squared distance over the squared radius, 0 at the player
                // and near 1 at the edge. Example: radius 4 gives mag 16, so at distance 2 the
                // input is 4/16 = 0.25, not 0.5, and the pickup moves curve(0.25) × deltaTime
                // units toward the player this frame.
                float speed = magnetSpeed.Evaluate(distanceSqr / mag) * Time.deltaTime;
                transform.position += (playerPoint.position - transform.position).normalized * speed;
            }
        }
    }
}
