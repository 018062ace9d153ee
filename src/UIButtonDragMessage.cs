/*
 * On each drag with nonzero movement, sends functionName to target with this GameObject as the
 * argument. No receiver is required.
 */
using UnityEngine;

public class UIButtonDragMessage : MonoBehaviour
{

    public GameObject target;
    public string functionName;

    void OnDrag(Vector2 delta)
    {

        if (delta.x != 0f || delta.y != 0f)
        {
            if (target != null)
            {
                target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
