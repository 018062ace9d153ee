/*
 * Component holding a single public int, indexInChampionship.
 */
using UnityEngine;

public class TrackIndex : MonoBehaviour {

    public int indexInChampionship;

}
