using UnityEngine;

/// <summary>
/// Used as quick fix for scene artists to put highlights and arrow in the scene properly.
/// Initial scripting point was to request artists to modify some points in the models.
/// </summary>
public class StickToOtherTransformsPosition : MonoBehaviour
{
    [SerializeField] Transform transformToFollow = null;
    [SerializeField] Vector3 offset = Vector3.zero;

    /// <summary>
    /// Copies the followed position plus the offset, and its rotation, every frame; with no target
    /// the object stays where it is.
    /// </summary>
    private void Update()
    {
        if(transformToFollow != null)
        {
            transform.position = transformToFollow.position + offset;
            transform.rotation = transformToFollow.rotation;
        }
    }

    public void Follow(Transform _transformToFollow, Vector3 _offset)
    {
        transformToFollow = _transformToFollow;
        offset = _offset;
        // Applies the new position at once, so it is right on the same frame rather than one frame
        // late.
        Update();
    }
}
