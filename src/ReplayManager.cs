using UnityEngine;

public class ReplayManager : MonoBehaviour
{
    /// <summary>
    /// Replays written by SnapShot.WriteToStream carry each wheel's squeal; clear this only to read
    /// a replay saved before squeal was recorded.
    /// </summary>
    public static bool isNewVersion = true;
}
