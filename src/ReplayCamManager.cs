using UnityEngine;

/// <summary>
/// Holds the replay camera; the replay triggers below it tell it where to stand.
/// </summary>
public class ReplayCamManager : MonoBehaviour
{
    public ReplayCam activeCamera;
}
