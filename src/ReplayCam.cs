using UnityEngine;

/// <summary>
/// A replay camera viewpoint, placed under a ReplayTrigger. On the active replay camera, position
/// is the viewpoint it stands at.
/// </summary>
public class ReplayCam : MonoBehaviour
{
    public Transform position;

    void LateUpdate()
    {
        if (position != null)
        {
            transform.position = position.position;
            transform.rotation = position.rotation;
        }
    }
}
