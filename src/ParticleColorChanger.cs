/*
 * Sets this particle system's start colour in Awake from its role and the selected track's
 * direction, then plays it. On a track marked inverseDirection the roles swap, so a start-race
 * emitter gets endRaceColor. Without PersistentData the colour is left unchanged.
 */
using UnityEngine;

public class ParticleColorChanger : MonoBehaviour
{
    PersistentData persistentData;
    public enum ParticleType
    {
        StartRace,
        EndRace,
    }
    public ParticleType particleType;
    public Color startRaceColor;
    public Color endRaceColor;
    void Awake()
    {
        persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;
        ParticleSystem particle = GetComponent<ParticleSystem>();
        if (persistentData != null)
        {
            if (persistentData.tracks[persistentData.selectedTrack].inverseDirection)
            {
                if (particleType == ParticleType.StartRace)
                {
                    particle.startColor = endRaceColor;
                }
                else
                {
                    particle.startColor = startRaceColor;
                }
            }
            else
            {
                if (particleType == ParticleType.StartRace)
                {
                    particle.startColor = startRaceColor;
                }
                else
                {
                    particle.startColor = endRaceColor;
                }
            }
        }
        particle.Play();
    }

}
