/*
 * Extension method that sets one layer on a GameObject and, by default, on all its descendants.
 */
using UnityEngine;

// Usage: GameObject parent = (GameObject)Instantiate(sourceObject);
//        parent.SetLayer(5);
public static class GameObjectExtension {
    public static void SetLayer(this GameObject parent, int layer, bool includeChildren = true) {
        parent.layer = layer;
        if (includeChildren) {
            // Passing true includes inactive children, and the returned array also holds the
            // parent's own transform.
            foreach (Transform trans in parent.transform.GetComponentsInChildren<Transform>(true)) {
                trans.gameObject.layer = layer;
            }
        }
    }
}
