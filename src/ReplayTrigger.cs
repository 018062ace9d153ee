/*
 * While any collider stays in this trigger, points the replay manager's active camera at this
 * object's ReplayCam child. Both references are found once in Start: the manager among the
 * parent's ancestors, the camera among this object's children.
 */
using UnityEngine;

public class ReplayTrigger : MonoBehaviour
{
    private ReplayCamManager replayCamManager;
    private ReplayCam camPosition;

    private void Start()
    {
        replayCamManager = transform.parent.gameObject.GetComponentInParent<ReplayCamManager>();
        camPosition = GetComponentInChildren<ReplayCam>();
    }

    private void OnTriggerStay()
    {
        if (replayCamManager != null && camPosition != null)
        {
            replayCamManager.activeCamera.position = camPosition.transform;
        }
    }
}
