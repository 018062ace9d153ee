using UnityEngine;

/// <summary>
/// Holds the player's car and pauses the race.
/// </summary>
public class RaceManager : MonoBehaviour
{
    public GameObject playerCar;
    // The player's vehicle, as selected in the menu.
    public int indexC;

    void Awake()
    {
        PersistentData persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;
        if (persistentData != null)
        {
            indexC = persistentData.selectedVehicle;
        }
    }

    /// <summary>
    /// Stops the game's time and sound.
    /// </summary>
    public void EnablePauseMode()
    {
        Time.timeScale = 0f;
        AudioListener.pause = true;
    }

    public void DisablePauseMode()
    {
        Time.timeScale = 1f;
        AudioListener.pause = false;
    }
}
