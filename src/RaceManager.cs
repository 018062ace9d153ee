using UnityEngine;

/// <summary>
/// Holds the player's car and pauses the race, showing the race screen's pause menu.
/// </summary>
public class RaceManager : MonoBehaviour
{
    public GameObject playerCar;
    // The player's vehicle, as selected in the menu.
    public int indexC;

    private UIManager uiManager;

    void Awake()
    {
        uiManager = FindObjectOfType(typeof(UIManager)) as UIManager;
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
        uiManager.pauseMenu.SetActive(true);
    }

    public void DisablePauseMode()
    {
        Time.timeScale = 1f;
        AudioListener.pause = false;
        uiManager.pauseMenu.SetActive(false);
    }
}
