using UnityEngine;

public enum RaceMode
{
	freeRide,
	driftRace,
	timeAttackRace,
}

/// <summary>
/// The game's data, kept through every scene (the object carries MakePeristent): the options, the
/// player, the selection and the tracks, championships and vehicles.
/// </summary>
public class PersistentData : MonoBehaviour
{
	[System.Serializable]
	public class Track
	{
		public string name;
		public string id;
		public string time;
		public float points;
		public int levelIndex;
		public int levelIndexFreeVersion;
		public bool inverseDirection;
		public bool isOwned;
		public bool onlyInPaidVersion;
	}

	[System.Serializable]
	public class Championship
	{
		public string name;
		public string minCupForPrevChampToUnlock;
		public bool isOwned;
		public bool onlyInPaidVersion;
	}

	[System.Serializable]
	public class Customizations
	{
		public bool isLastSelectionBodyColor;
		public int tireType;
		public int bodyColor;
		public int vinyl;
	}

	[System.Serializable]
	public class Vehicle
	{
		public Customizations customizations = new Customizations();
		public bool isOwned;
		public bool onlyInPaidVersion;
	}

	[System.Serializable]
	public class CountryDetection
	{
		public string countryCode = string.Empty;
		public bool done;
	}

	// Options
	public float steerSensivity;
	public float difficulty;
	public float musicVolume;
	public float soundsVolume;
	public bool inGameMusic;
	public bool UnitKmh;
	public bool leaderboardOnlineWorld;
	public bool autoSubmitScore;
	public bool transmissionManual;
	public bool throttleSlider;
	public bool autoThrottle;
	public bool newDriftHelper;
	public bool steerTilt;
	public bool steerAssist;
	public bool textureLowQuality;
	public bool graphicEnanchements;
	public bool antiAlias;
	public bool slowMotionEffect;
	public bool shadows;
	public bool autoQuality;
	public bool showGhost;
	public bool transparentGhost;
	public bool tiltHorizon;
	public bool driftCamera;
	public int activeCameraIndex;

	// Megabytes; OptionsManager starts with full quality when the device has more than twice this.
	public int memoryThreshold = 1024;
	// The effects auto quality still allows.
	public bool bloom = true;
	public bool vignetting = true;
	public int randomIndex;
	public RaceMode raceMode;

	// Player
	public string playerName;
	public string appId;
	public int cash;
	// Only a completed purchase makes this the paid version.
	public bool paidVersion = false;
	public bool testMode;
	public bool careerMode;
	public bool inGame;

	// Selection
	public int selectedTrack;
	public int selectedVehicle;
	public int selectedChampionship;

	public Track[] tracks;
	public Championship[] championships;
	public Vehicle[] vehicles;
	public CountryDetection countryDetection = new CountryDetection();

	public UITexture guiLoadingTexture;
	public UITexture guiSavingTexture;

	// Store results, cleared by the menu once shown
	public bool isPurchaseCompleted;
	public bool isPurchaseEnded;
	public bool isTransactionsRestored;
	public bool isRestoreSuccess;

	/// <summary>
	/// Reads back what the menu saved: the race mode, the selected car and its customization.
	/// </summary>
	void Awake()
	{
		raceMode = (RaceMode)System.Enum.Parse(typeof(RaceMode), PlayerPrefs.GetString("raceMode", raceMode + ""));
		selectedVehicle = PlayerPrefs.GetInt("selectedVehicle", selectedVehicle);
		for (int i = 0; vehicles != null && i < vehicles.Length; i++)
		{
			vehicles[i].customizations.bodyColor = PlayerPrefs.GetInt("bodyColor" + i, vehicles[i].customizations.bodyColor);
			vehicles[i].customizations.vinyl = PlayerPrefs.GetInt("vinyl" + i, vehicles[i].customizations.vinyl);
			vehicles[i].customizations.isLastSelectionBodyColor = bool.Parse(PlayerPrefs.GetString("isLastSelectionBodyColor" + i, vehicles[i].customizations.isLastSelectionBodyColor + ""));
		}
	}

	void Start()
	{
		countryDetection.countryCode = GeoLocation.GetCountryCode();
		countryDetection.done = true;
	}

	public void ShowLoadingImage()
	{
		guiLoadingTexture.gameObject.SetActive(true);
	}

	/// <summary>
	/// Writes the local selection into the cloud variables. An index other than -1 becomes the
	/// selected vehicle, track or championship first. The cloud stand-in keeps the values at once,
	/// so pushNow has nothing more to push.
	/// </summary>
	public void SaveLocalDataToCloud(int vehicle, int track, int championship, bool pushNow)
	{
		if (vehicle != -1)
			selectedVehicle = vehicle;
		if (track != -1)
			selectedTrack = track;
		if (championship != -1)
			selectedChampionship = championship;

		Trollpants.CloudOnce.CloudVariables.selectedTrack = selectedTrack;
		Trollpants.CloudOnce.CloudVariables.selectedChampionship = selectedChampionship;
		Trollpants.CloudOnce.CloudVariables.selectedVehicle = selectedVehicle;
	}

	/// <summary>
	/// Puts the vehicle's saved tyre choice onto the car, or its stock tyres.
	/// </summary>
	public void ApplyTireTuning(CarDynamics carDynamics, int vehicleIndex, bool stockTires)
	{
		carDynamics.tireType = stockTires ? 0 : vehicles[vehicleIndex].customizations.tireType;
		carDynamics.SetTiresType();
	}
}
