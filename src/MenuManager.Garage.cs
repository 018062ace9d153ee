/*
 * Keeps the menu's garage state: which track, championship and car are selected, which mode the
 * screen is in, and whether the selection is owned or paid-only. Start reads the selections from
 * PersistentData. Thumbnail clicks, tab toggles and the back button then change the mode and the
 * indexes, and each path ends in UpdateSelection so that isItemOwned and onlyInPaidVersion stay
 * current. The orbit camera's locations follow the mode through SetCameraLocation. Leaderboard
 * results come back through two callback classes, which clear the loading and saving flags and
 * fill a fixed pool of row objects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using WellFired;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.storage;
using Newtonsoft.Json.Linq;

/// <summary>
/// The menu's steps: a track or a championship first, then the car, then one customization tab at a
/// time.
/// </summary>
public enum MenuMode
{
	trackSelection,
	careerSelection,
	carSelection,
	bodyColorSelection,
	vinylSelection,
	weightDistrSelection,
	tireTypeSelection,
	steeringAngleSelection,
}

public enum LeaderboardType
{
	onlineWorld,
	onlineCountry,
	local,
}

// The menu's other part: its scene references and state, the garage selection, the dialogs and
// the leaderboard rows.
public partial class MenuManager : MonoBehaviour
{
	/// <summary>
	/// One leaderboard row, filled from an online document.
	/// </summary>
	public struct PlayerLocalScore
	{
		public string playerName;
		public string trackName;
		public string trackTime;
		public int trackPoints;
		public int selectedVehicle;
		public string countryCode;
		public string createTime;
	}

	public PersistentData persistentData;
	public GameObject uiRoot;
	public MenuMode mode;
	/// <summary>
	/// Indexes into PersistentData's tracks, championships and vehicles; they are valid only within
	/// those arrays.
	/// </summary>
	public int indexT;
	public int indexCR;
	public int indexC;
	public bool isItemOwned;
	public bool onlyInPaidVersion;
	/// <summary>
	/// Set on every colour or vinyl click, with the two flags below telling which of the two it
	/// was.
	/// </summary>
	public bool isSelectionChanged;
	public bool isBodyColorSelected;
	public bool isVilynSelected;
	bool isBuying;
	bool isStartRace;
	bool nextLevelLoading;
	/// <summary>
	/// A loop counter shared by SetCameraLocation and RenderListLeaderboard, so neither may call
	/// the other inside its loop.
	/// </summary>
	int i;
	// The customization tab that is on, turned off again on the way back to car selection.
	UIToggle customizationTab;

	// Showroom
	public OrbitCamera pitchCamera;
	public GameObject currentVehicle;
	public GameObject spawnPosition;
	public Transform rotatingPlatform;
	public float yawSpeed = 1.0f;
	public float rotateFactor = 10.0f;
	public USSequencer introSequence;
	public AudioSource menuMusicIntro;
	public AudioSource menuMusicLoop;
	CarDynamics carDynamics;
	bool rotateButtonPressed;
	float deltaYaw;
	float yaw;
	float yawSmoothed;
	float originalEulerAngleY;
	float rotateSpeed;
	float steeringTimer;
	float timer;
	Vector3 targetPosition;
	Quaternion targetRotation;

	// Screen
	public UISprite nextButton;
	public UILabel WeightDistrValue;
	public UILabel cashLabel;
	public AudioSource cashSound;
	public GameObject cashRoot;
	public GameObject InAppPurchasePanel;
	public GameObject dialogPanel;
	public UILabel dialogLabel;
	public GameObject dialogOkButton;
	public GameObject areYouSureButtons;
	public UISprite flagWelcome;
	public UISprite flagProfile;

	// Leaderboards
	public GameObject LeaderboardPanel;
	public UILabel TrackNameLeaderboardLabel;
	public UIGrid leaderboardGrid;
	public UIScrollView leaderboardScrollView;
	/// <summary>
	/// The scene builder sets this to 5.
	/// </summary>
	public int leaderboardClonesNumber = 10;
	public GameObject[] leaderboardClones;
	public UIGrid championshipGrid;
	public GameObject[] championshipClones;
	public UISprite flagWorld;
	public UISprite flagCountry;
	public UIToggle leaderboardOnlineWorldChk;
	public UIToggle leaderboardOnlineCountryChk;
	public UIToggle leaderboardLocalChk;
	public UIToggle leaderboardTimeAttackRaceChk;
	public UIToggle leaderboardDriftRaceChk;
	public string dbName = "leaderboards";
	public string collectionName = "scores";
	public int indexLead;
	public LeaderboardType leaderboardType;
	public bool renderScores;
	public bool loading;
	public bool saving;
	/// <summary>
	/// Added to each row's rank.
	/// </summary>
	int startingPoint;
	string sortField = "score";
	OrderByType orderByKey = OrderByType.DESCENDING;
	List<PlayerLocalScore> playerLocalScores = new List<PlayerLocalScore>();
	Query query;
	StorageService storageService;

	void Start()
	{
		// Needs a PersistentData object in the scene; every index below comes from it.
		persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;

		indexT = persistentData.selectedTrack;
		indexCR = persistentData.selectedChampionship;
		indexC = persistentData.selectedVehicle;
		// The leaderboard opens on the selected track.
		indexLead = indexT;

		// Career mode starts on the championships and builds their list; otherwise the menu starts
		// on the tracks.
		if(persistentData.careerMode)
		{
			mode = MenuMode.careerSelection;
			LoadChampionshipClones();
		}
		else
		{
			mode = MenuMode.trackSelection;
		}

		carDynamics = currentVehicle.GetComponent<CarDynamics>();
		// The cash is shown as a plain number, so 500 shows as "500".
		cashLabel.text = persistentData.cash + "";
		storageService = App42API.BuildStorageService();
		// Sets the ownership flags before any click, so they match the saved selection from the
		// first frame.
		UpdateSelection();
	}

	// isItemOwned and onlyInPaidVersion follow the selected track or championship, or the car.
	void UpdateSelection()
	{
		// With the scene's data, indexT 1 gives isItemOwned false and onlyInPaidVersion true,
		// since only the first track is owned.
		if(mode == MenuMode.trackSelection)
		{
			isItemOwned = persistentData.tracks[indexT].isOwned;
			onlyInPaidVersion = persistentData.tracks[indexT].onlyInPaidVersion;
		}
		else if(mode == MenuMode.careerSelection)
		{
			isItemOwned = persistentData.championships[indexCR].isOwned;
			onlyInPaidVersion = persistentData.championships[indexCR].onlyInPaidVersion;
		}
		else
		{
			isItemOwned = persistentData.vehicles[indexC].isOwned;
			onlyInPaidVersion = persistentData.vehicles[indexC].onlyInPaidVersion;
		}
	}

	// A garage thumbnail was clicked or dragged: selects by mode what it shows. A car, colour or
	// vinyl for sale is shown, but only what the player owns goes into PersistentData.
	void OnThumbnailClick(GameObject thumbnail)
	{
		// In the weight, tire and steering modes no branch matches, so a click changes nothing.
		ThumbIndex thumb = thumbnail.GetComponent<ThumbIndex>();

		if(mode == MenuMode.trackSelection)
		{
			// A track click also moves the leaderboard's track and is saved at once, owned or not.
			indexT = indexLead = persistentData.selectedTrack = thumb.index;
			UpdateSelection();
		}
		else if(mode == MenuMode.careerSelection)
		{
			indexCR = persistentData.selectedChampionship = thumb.index;
			UpdateSelection();
		}
		else if(mode == MenuMode.carSelection)
		{
			indexC = thumb.index;
			UpdateSelection();
			// A car the player doesn't own is shown, but the saved selection keeps the last owned
			// car.
			if(isItemOwned)
			{
				persistentData.selectedVehicle = indexC;
			}
		}
		else if(mode == MenuMode.bodyColorSelection || mode == MenuMode.vinylSelection)
		{
			isBodyColorSelected = mode == MenuMode.bodyColorSelection;
			isVilynSelected = mode == MenuMode.vinylSelection;
			isSelectionChanged = true;
			// A colour or vinyl that can still be bought, or one on a car for sale, is not the
			// player's yet.
			isItemOwned = !thumb.canBuy && persistentData.vehicles[indexC].isOwned;
			// With the scene's thumbnails, index 1 has canBuy set and is never stored; index 0 is
			// stored only when car indexC is owned.
			if(isItemOwned)
			{
				if(isBodyColorSelected)
				{
					persistentData.vehicles[indexC].customizations.bodyColor = thumb.index;
				}
				else
				{
					persistentData.vehicles[indexC].customizations.vinyl = thumb.index;
				}
			}
		}
	}

	public void OnActivateBodyColor()
	{
		ActivateCustomization(MenuMode.bodyColorSelection);
	}

	public void OnActivateVinyl()
	{
		ActivateCustomization(MenuMode.vinylSelection);
	}

	public void OnActivateWeightDistr()
	{
		ActivateCustomization(MenuMode.weightDistrSelection);
	}

	public void OnActivateTireType()
	{
		ActivateCustomization(MenuMode.tireTypeSelection);
	}

	public void OnActivateSteeringAngle()
	{
		ActivateCustomization(MenuMode.steeringAngleSelection);
	}

	void ActivateCustomization(MenuMode customization)
	{
		// NGUI calls a toggle's onChange both when it turns on and when it turns off, with
		// UIToggle.current set to that toggle; only the one turning on changes the mode.
		if(UIToggle.current.value == true)
		{
			// Kept so OnGoBack can switch this tab off again.
			customizationTab = UIToggle.current;
			mode = customization;
			UpdateSelection();
		}
	}

	// Makes the camera location of that name active; the car turns to it again and its auto-turn
	// starts anew from there.
	void SetCameraLocation(string locationName)
	{
		// The rotate speed starts from zero at each new location.
		rotateSpeed = 0.0f;

		for (i = 0; i < pitchCamera.cameraLocations.Length; i++)
		{
			// When the name matches, exactly one location is active; an unknown name leaves all of
			// them inactive and activeLocation unchanged.
			pitchCamera.cameraLocations[i].isActive = pitchCamera.cameraLocations[i].name == locationName;
			if(pitchCamera.cameraLocations[i].isActive)
			{
				pitchCamera.activeLocation = i;
				// The car must turn to the new location again.
				pitchCamera.cameraLocations[i].carHasReachedPosition = false;
			}
		}
	}

	void EnableCarSelection()
	{
		mode = MenuMode.carSelection;
		SetCameraLocation("carSelection");
		UpdateSelection();
	}

	public void ShowDialogPanel(string message, bool showOkButton)
	{
		dialogLabel.text = message;
		dialogOkButton.SetActive(showOkButton);
		// The yes/no pair is hidden by default; ShowDialogAreYouSure turns it on after this call.
		areYouSureButtons.SetActive(false);
		dialogPanel.SetActive(true);
	}

	public void HideDialogPanel()
	{
		dialogPanel.SetActive(false);
	}

	// Purchases go through the app store, which is not part of this game.
	void ShowBuyPanel()
	{
		InAppPurchasePanel.SetActive(true);
	}

	void ShowBuyPanelFreeVersion()
	{
		ShowDialogPanel("\n\nAvailable only in the full version.", true);
	}

	void ShowDialogAreYouSure()
	{
		ShowDialogPanel("\n\nRace without the item you don't own?", false);
		// With no OK button, only Yes, No or OnGoBack close this dialog.
		areYouSureButtons.SetActive(true);
	}

	void OnYesClick()
	{
		HideDialogPanel();
		// The dialog is hidden before the race start begins.
		StartRace();
	}

	void OnNoClick()
	{
		// Clears the pending race start.
		isStartRace = false;
		HideDialogPanel();
	}

	// Closes an open panel, else steps back one mode, else leaves the game.
	void OnGoBack()
	{
		// The order matters: the leaderboard first, then any dialog or buy panel, then the modes;
		// one press does only one of these.
		if(LeaderboardPanel.activeSelf)
		{
			CloseLeaderboardPanel();
		}
		else if(dialogPanel.activeSelf || InAppPurchasePanel.activeSelf)
		{
			// Closing a dialog this way cancels a pending start, just as No does.
			isStartRace = false;
			HideDialogPanel();
			InAppPurchasePanel.SetActive(false);
		}
		else if(mode == MenuMode.carSelection)
		{
			if(persistentData.careerMode)
			{
				mode = MenuMode.careerSelection;
			}
			else
			{
				mode = MenuMode.trackSelection;
			}
			// The last location holds the camera's pose from before Next.
			SetCameraLocation(pitchCamera.cameraLocations[pitchCamera.cameraLocations.Length - 1].name);
			pitchCamera.isActive = true;
			nextButton.spriteName = "NEXT_button";
			UpdateSelection();
		}
		else if(mode != MenuMode.trackSelection && mode != MenuMode.careerSelection)
		{
			// Switching the tab off fires its onChange with value false, which
			// ActivateCustomization ignores, so the mode then goes back to car selection.
			customizationTab.value = false;
			EnableCarSelection();
		}
		else
		{
			// On the first screen with nothing open, back leaves the game.
			ExitApplication();
		}
	}

	// The selected car, the last one the player owns, and its customization, read back by
	// PersistentData when the game starts.
	void SaveLocalVehicleProfile()
	{
		// selectedVehicle only ever holds an owned car, so this saves the last owned one.
		PersistentData.Customizations customizations = persistentData.vehicles[persistentData.selectedVehicle].customizations;
		PlayerPrefs.SetInt("selectedVehicle", persistentData.selectedVehicle);
		// The keys carry the car index, such as bodyColor0 and vinyl0 for the first car.
		PlayerPrefs.SetInt("bodyColor" + persistentData.selectedVehicle, customizations.bodyColor);
		PlayerPrefs.SetInt("vinyl" + persistentData.selectedVehicle, customizations.vinyl);
		// Stored as the string "True" or "False".
		PlayerPrefs.SetString("isLastSelectionBodyColor" + persistentData.selectedVehicle, customizations.isLastSelectionBodyColor + "");
		PlayerPrefs.Save();
	}

	// Lets time and sound run again for the race.
	void Restore()
	{
		Time.timeScale = 1.0f;
		AudioListener.pause = false;
	}

	void HideBanner()
	{
		AdBanner.Hide();
	}

	GameObject FindChildGOByName(GameObject parent, string childName)
	{
		// Includes inactive children and skips the parent itself; the first match in hierarchy
		// order wins.
		foreach (Transform child in parent.transform.GetComponentsInChildren<Transform>(true))
		{
			if(child.name == childName && child.gameObject != parent)
			{
				return child.gameObject;
			}
		}
		// Returns null when no child has that name, and the caller's GetComponent then throws.
		return null;
	}

	public void ShowAndRenderLeaderboard()
	{
		// Set before loading, so the callbacks know to fill the rows.
		renderScores = true;
		ShowLeaderboardPanel();
		LoadLeaderboard();
	}

	// Fills the pooled rows in order and hides the ones left over.
	void RenderListLeaderboard(List<PlayerLocalScore> scores)
	{
		// One pass over the pool: row i shows scores[i] when there is one and is hidden otherwise,
		// so 3 scores in 5 rows fill rows 0 to 2 and hide rows 3 and 4.
		for (i = 0; i < leaderboardClones.Length; i++)
		{
			if(i < scores.Count)
			{
				// Ranks count from startingPoint, so with startingPoint 10 the first row reads 11.
				FindChildGOByName(leaderboardClones[i], "position").GetComponent<UILabel>().text = (startingPoint + i + 1) + "";
				FindChildGOByName(leaderboardClones[i], "playerName").GetComponent<UILabel>().text = scores[i].playerName;
				FindChildGOByName(leaderboardClones[i], "trackTime").GetComponent<UILabel>().text = scores[i].trackTime;
				FindChildGOByName(leaderboardClones[i], "trackPoints").GetComponent<UILabel>().text = scores[i].trackPoints + "";
				FindChildGOByName(leaderboardClones[i], "createTime").GetComponent<UILabel>().text = scores[i].createTime;
				FindChildGOByName(leaderboardClones[i], "flag").GetComponent<UISprite>().spriteName = scores[i].countryCode;
			}
			leaderboardClones[i].SetActive(i < scores.Count);
		}
		// Asks the grid to lay out the visible rows again.
		leaderboardGrid.repositionNow = true;
	}

	// Turns the documents found into rows; clears loading on success and failure alike.
	public class UnityLoadingCallBack : App42CallBack
	{
		MenuManager menu;

		public UnityLoadingCallBack(MenuManager menu)
		{
			this.menu = menu;
		}

		public void OnSuccess(object response)
		{
			List<PlayerLocalScore> scores = new List<PlayerLocalScore>();
			// Each stored document is one score, read as JSON.
			foreach (Storage.JSONDocument document in ((Storage)response).GetJsonDocList())
			{
				JObject json = JObject.Parse(document.GetJsonDoc());
				PlayerLocalScore score = new PlayerLocalScore();
				score.playerName = (string)json["playerName"];
				// The track id is stored in trackName.
				score.trackName = (string)json["trackId"];
				score.trackTime = (string)json["trackTime"];
				score.trackPoints = (int)json["score"];
				score.selectedVehicle = (int)json["vehicle"];
				score.countryCode = (string)json["countryCode"];
				// Shown as the local scores show their date.
				score.createTime = DateTime.Parse(document.GetCreatedAt(), System.Globalization.CultureInfo.InvariantCulture).ToString("MM-dd-yyyy");
				scores.Add(score);
			}
			// Cleared first, whether or not the rows are shown.
			menu.loading = false;
			// With renderScores off, the results are dropped.
			if(menu.renderScores)
			{
				menu.RenderListLeaderboard(scores);
			}
		}

		public void OnException(Exception e)
		{
			menu.loading = false;
			if(menu.renderScores)
			{
				// An empty list hides every row rather than leaving old scores on show.
				menu.RenderListLeaderboard(new List<PlayerLocalScore>());
			}
			Debug.LogError("LoadOnlineLeaderboard exception: " + e.Message);
		}
	}

	// Clears saving on success and failure alike.
	public class UnitySavingCallBack : App42CallBack
	{
		MenuManager menu;

		public UnitySavingCallBack(MenuManager menu)
		{
			this.menu = menu;
		}

		public void OnSuccess(object response)
		{
			menu.saving = false;
			if(menu.renderScores)
			{
				// After a successful save, the open leaderboard loads again.
				menu.ShowAndRenderLeaderboard();
			}
		}

		public void OnException(Exception e)
		{
			menu.saving = false;
			Debug.LogError("SaveOnlineLeaderboard exception: " + e.Message);
		}
	}
}
