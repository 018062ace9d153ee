/*
 * Component holding a public index and a canBuy flag that defaults to true.
 */
using UnityEngine;

public class ThumbIndex : MonoBehaviour {

    public int index;
    public bool canBuy = true;
}
