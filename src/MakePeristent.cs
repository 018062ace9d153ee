/*
 * Keeps its GameObject alive across scene loads by marking it in Awake.
 */
using UnityEngine;

public class MakePeristent: MonoBehaviour {
    public MakePeristent() {}

    void Awake() {
        DontDestroyOnLoad(gameObject);
    }
}
