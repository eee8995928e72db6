/*
 * Forwards a ragdoll part's first contact with the ground layer to the minigame set by Init, along
 * with the split-mesh flag; collisions before Init are ignored.
 */
using UnityEngine;

public class RagdollCollider : MonoBehaviour
{
    private MiniGame miniGame = null;
    private bool isSplitMesh = false;

    public void Init( MiniGame _minigame, bool _isSplitMesh = false)
    {
        miniGame = _minigame;
        isSplitMesh = _isSplitMesh;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (miniGame == null)
        {
            return;
        }

        if (collision.collider.gameObject.layer == (int)Layer.Ground && miniGame)
        {
            miniGame.RagdollLanded(isSplitMesh, collision.contacts[0].point);
        }
    }
}
