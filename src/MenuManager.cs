/*
 * Drives the car-selection menu's leaderboard, race-mode toggles, purchase feedback and the
 * rotating car preview as one partial MonoBehaviour. Leaderboard toggles set a scope (online
 * world, online country or local) and a sort (points descending or track time ascending), then
 * reload rows into a fixed pool of row objects cloned from a template under the grid. Local scores
 * live in PlayerPrefs under index-suffixed keys, and online scores are queried and inserted
 * through the App42 storage service with callbacks. Update refreshes loading, saving and purchase
 * indicators each frame, FixedUpdate drives music start and wheel steering, and LateUpdate turns
 * the displayed car by drag, touch or automatic spin.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using WellFired;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.user;
using com.shephertz.app42.paas.sdk.csharp.upload;
using com.shephertz.app42.paas.sdk.csharp.storage;

public partial class MenuManager : MonoBehaviour 
{	
	void HideLeaderboardClones()
	{		
		// Scrolls back to the top before hiding rows, so a reload starts from the first entry.
		leaderboardScrollView.ResetPosition();
				
		// Hide clones
		if (leaderboardClones != null)
		{
			// The counter i is a field of the class shared by all these loops, so nothing called
			// inside a loop body may reuse it.
			for (i = 0; i < leaderboardClones.Length; i++)
			{			
				leaderboardClones[i].SetActive(false);	
			}			
		}
	}
	
	void LoadLeaderboardClones()
	{
		// If the clones array is not assigned, then create it
		if (leaderboardClones == null)
		{
			// The pool size is fixed at leaderboardClonesNumber, which is also the page size asked
			// of the online query.
			leaderboardClones = new GameObject[leaderboardClonesNumber];			
		}
				
		GameObject referenceClone = FindChildGOByName(leaderboardGrid.gameObject, "referenceEntry");
				
		// Find each clone by name, create them if needed
		for (i = 0; i < leaderboardClones.Length; i++)
		{	
			// Only empty slots are filled, so calling this again keeps rows that already exist.
			if (leaderboardClones[i] == null)
			{								
				leaderboardClones[i] = Instantiate(referenceClone, Vector3.zero, Quaternion.identity) as GameObject;
				// Rows are named referenceEntry1, referenceEntry2 and so on, counting from 1.
				leaderboardClones[i].transform.name = "referenceEntry" + (i+1);					
			    leaderboardClones[i].transform.parent = referenceClone.transform.parent;      // Make the clone under the grid												
			    // Reparenting can change the scale, so it is set back to one to match the
			    // template.
			    leaderboardClones[i].transform.localScale = Vector3.one;
			}
			
			leaderboardClones[i].SetActive(false);			
		}
		
		// Destroy the reference clone
		if (referenceClone != null)
		{
			// The template itself is removed once the pool is built, leaving only numbered rows in
			// the grid.
			GameObject.Destroy(referenceClone);
		}
				
		// Reposition grid
		if (leaderboardGrid != null)
		{
			// Tells the grid to lay out its children again now that rows were added.
			leaderboardGrid.repositionNow = true;
		}
	}
	
	/// <summary>
	/// Expects championshipClones to be filled already by LoadChampionshipClones.
	/// </summary>
	void HideChampionshipClones()
	{
		// Hide clones
		for (i = 0; i < championshipClones.Length; i++)
		{			
			championshipClones[i].SetActive(false);	
		}
	}
	
	/// <summary>
	/// The array must already be allocated; only null slots are looked up, by the names
	/// referenceEntry1 to referenceEntryN under the championship grid.
	/// </summary>
	void LoadChampionshipClones()
	{		
		for (i = 0; i < championshipClones.Length; i++)
		{	
			if (championshipClones[i] == null)
			{				
				championshipClones[i] = FindChildGOByName(championshipGrid.gameObject, "referenceEntry" + (i+1));					
			}				
		}
	}

	void ExitApplication()
	{
		// Stops the intro sequence and pauses all audio before quitting, so nothing keeps playing
		// while the app closes.
		if(introSequence != null && introSequence.IsPlaying == true)
		{
			introSequence.Stop();
		}				
		AudioListener.pause = true;
		Application.Quit();
	}	
	
	// Button Attached Methods ---------------------------------------------------------	
	public void OnActivateFreeride()
	{
		// The handler also runs when the toggle turns off, so only the toggle being switched on
		// changes the mode.
		if(UIToggle.current.value == true)
		{
			persistentData.raceMode = RaceMode.freeRide; 
			
			// Appending an empty string stores the enum's name, for example "freeRide", rather
			// than its number.
			PlayerPrefs.SetString("raceMode",persistentData.raceMode+"");			
		}
	}
	
	public void OnActivateDriftRace()
	{
		if(UIToggle.current.value == true)
		{
			persistentData.raceMode = RaceMode.driftRace; 
			
			PlayerPrefs.SetString("raceMode",persistentData.raceMode+"");			
		}
	}
	
	public void OnActivateTimeAttackRace()
	{
		if(UIToggle.current.value == true)
		{
			persistentData.raceMode = RaceMode.timeAttackRace; 
			
			PlayerPrefs.SetString("raceMode",persistentData.raceMode+"");			
		}
	}
			
	public void OnActivateOnlineWorld()
	{				
		Debug.Log("OnActivateOnlineWorld");
		// Resets the paging offset so the query starts from the first record.
		startingPoint = 0;
		
		Debug.Log(UIToggle.current.value);
		
		if(UIToggle.current.value == true)
		{								
			flagWorld.color = Color.white;			
			
			leaderboardType = LeaderboardType.onlineWorld;
			HideLeaderboardClones();
			LoadOnlineLeaderboard();					
		}
		else
		{			
			// A toggle that is switched off has its flag dimmed to half brightness.
			flagWorld.color = Color.white*0.5f;			
		}		
	}
	
	public void OnActivateOnlineCountry()
	{				
		Debug.Log("OnActivateOnlineCountry");
		startingPoint = 0;
		
		Debug.Log(UIToggle.current.value);
		
		if(UIToggle.current.value == true)
		{						
			flagCountry.color = Color.white;			
						
			leaderboardType = LeaderboardType.onlineCountry;
			HideLeaderboardClones();
			// Passing the detected country code adds a country match to the track query.
			LoadOnlineLeaderboard(persistentData.countryDetection.countryCode);					
		}
		else
		{			
			flagCountry.color = Color.white*0.5f;			
		}		
	}
	
	public void OnActivateLocal()
	{
		startingPoint = 0;
		
		if(UIToggle.current.value == true)
		{						
			HideLeaderboardClones();
						
			leaderboardType = LeaderboardType.local;
			LoadLocalLeaderboard();
		}		
	}	
	
	public void OnActivateLeadDriftRace()
	{
		Debug.Log("OnActivateLeadDriftRace");
				
		if(UIToggle.current.value == true)
		{	
			Debug.Log(UIToggle.current.value);		
		
			// Drift races rank by the stored "score" field, highest first.
			sortField = "score";
			orderByKey = OrderByType.DESCENDING;
						
			SetLeaderboardRaceType();
		}			
	}
	
	public void OnActivateLeadTimeAttackRace()
	{
		Debug.Log("OnActivateLeadTimeAttackRace");
		
		if(UIToggle.current.value == true)
		{	
			Debug.Log(UIToggle.current.value);		
						
			// Time attack races rank by the "trackTime" field, lowest first.
			sortField = "trackTime";
			orderByKey = OrderByType.ASCENDING;			
			
			SetLeaderboardRaceType();	
		}				
	}
	
	/// <summary>
	/// Reloads the current scope after the sort changed. If that scope's toggle is off, this only
	/// switches it on and loads nothing here; if it is already on, it reloads that scope directly.
	/// </summary>
	void SetLeaderboardRaceType()
	{
		if(leaderboardType == LeaderboardType.onlineWorld)
		{			
			if(!leaderboardOnlineWorldChk.value)
			{
				leaderboardOnlineWorldChk.value = true;
			}
			else
			{
				Debug.Log("leaderboardOnlineWorldChk.value=true");
				
				LoadOnlineLeaderboard();
			}
		}
		else if(leaderboardType == LeaderboardType.onlineCountry)
		{			
			if(!leaderboardOnlineCountryChk.value)
			{
				leaderboardOnlineCountryChk.value = true;
			}
			else
			{
				Debug.Log("leaderboardOnlineCountryChk.value=true");
				
				LoadOnlineLeaderboard(persistentData.countryDetection.countryCode);
			}			
		}
		else if(leaderboardType == LeaderboardType.local)
		{
			if(!leaderboardLocalChk.value)
			{
				leaderboardLocalChk.value = true;
			}
			else
			{
				Debug.Log("leaderboardLocalChk.value=true");
				
				LoadLocalLeaderboard();		
			}		
		}		
	}
	
	// UI Methods -----------------------------------------------------------------	
	
	void CloseLeaderboardPanel()
	{		
		HideLeaderboardClones();
		
		// Turning every toggle off means the next opening of the panel starts with no scope or
		// race type selected.
		renderScores = false;		
		loading = false;
		leaderboardOnlineWorldChk.value = false;
		leaderboardOnlineCountryChk.value = false;		
		leaderboardLocalChk.value = false;		
		leaderboardTimeAttackRaceChk.value = false;
		leaderboardDriftRaceChk.value = false;
		LeaderboardPanel.SetActive(false);			
		startingPoint = 0;
	}
	
	void ShowLeaderboardPanel()
	{	
		HideBanner();
		
		// The country flag is only set once detection has finished with a non-empty code.
		if(flagCountry != null && persistentData.countryDetection.done && (persistentData.countryDetection.countryCode != String.Empty))
		{
			flagCountry.spriteName = persistentData.countryDetection.countryCode;
		}

		TrackNameLeaderboardLabel.text = persistentData.tracks[indexLead].name;
		
		LeaderboardPanel.SetActive(true);		
		
		// Retrieve leaderboard UIGrid
		if(leaderboardGrid == null)
		{
			// The grid and scroll view are looked up on the first opening and kept, and
			// LoadLeaderboardClones below depends on leaderboardGrid being set.
			leaderboardGrid = LeaderboardPanel.GetComponentInChildren<UIGrid>();
			leaderboardScrollView = LeaderboardPanel.GetComponentInChildren<UIScrollView>();
		}
		
		LoadLeaderboardClones();							
	}
		
	// Unity Methods ---------------------------------------------------------------
	
	void FixedUpdate()
	{	
		// Activate music loop after one second
		if(timer < 1.0f)
		{
			// Time.deltaTime inside FixedUpdate is the fixed step, so the music starts after about
			// one second of fixed steps.
			timer = timer + Time.deltaTime;

			// True only on the step that crosses one second; after that timer stays above 1 and
			// this block is skipped.
			if(timer > 1.0f)
			{			
				menuMusicLoop.timeSamples = 0;
				menuMusicLoop.mute = false;
			}
		}
					
		if(mode == MenuMode.weightDistrSelection)
		{
			// Shows the front to rear split as percentages; a value of 0.55 gives "55:45".
			WeightDistrValue.text = carDynamics.frontRearWeightRepartition*100.0f + ":" + (100.0f-carDynamics.frontRearWeightRepartition*100.0f);
		}
		else
		{
			if( mode == MenuMode.tireTypeSelection || mode == MenuMode.steeringAngleSelection)
			{
				// In the tire and steering screens the wheels turn to full lock over one second,
				// and elsewhere they return to straight at the same rate, clamped to 0..1.
				steeringTimer = steeringTimer + Time.deltaTime;			
			}
			else
			{			
				steeringTimer = steeringTimer - Time.deltaTime;
			}
			
			steeringTimer = Mathf.Clamp01(steeringTimer);
		
			// Both front wheels get the same steering value.
			carDynamics.axles.frontAxle.wheels[0].steering = carDynamics.axles.frontAxle.wheels[1].steering = steeringTimer;
		}
	}
	
	#region Update

	void UpdateUI()
	{				
		bool cashRootEnabled = true;

		// The leaderboard toggles are disabled while a request or save is running, so no second
		// load can start from the UI.
		if(loading || saving)
		{			
			leaderboardOnlineWorldChk.enabled = false;
			leaderboardOnlineCountryChk.enabled = false;
			leaderboardLocalChk.enabled = false;
			leaderboardTimeAttackRaceChk.enabled = false;
			leaderboardDriftRaceChk.enabled = false;	
		}
		else
		{
			leaderboardOnlineWorldChk.enabled = true;
			leaderboardOnlineCountryChk.enabled = true;
			leaderboardLocalChk.enabled = true;
			leaderboardTimeAttackRaceChk.enabled = true;
			leaderboardDriftRaceChk.enabled = true;
		}
		
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{		
			OnGoBack();
		}			
		
		// This one country code is cleared, which also stops flags being set and country queries
		// being filtered by it.
		if(persistentData.countryDetection.countryCode == "IL") 
		{
			persistentData.countryDetection.countryCode = String.Empty;
		}
		
		if(persistentData.countryDetection.done && (persistentData.countryDetection.countryCode != String.Empty))
		{
			if(flagWelcome != null)
			{	
				flagWelcome.spriteName = persistentData.countryDetection.countryCode;				
			}
			
			if(flagProfile != null)
			{	
				flagProfile.spriteName = persistentData.countryDetection.countryCode;				
			}
			
			if(flagCountry != null)
			{	
				flagCountry.spriteName = persistentData.countryDetection.countryCode;				
			}
		}
		
		// Loading, including level loading, takes priority over the saving indicator; only one of
		// the two textures is shown at a time.
		if(loading || nextLevelLoading)
		{			
			persistentData.guiLoadingTexture.gameObject.SetActive(true);
			persistentData.guiSavingTexture.gameObject.SetActive(false);			
		}
		else if (saving)
		{						
			persistentData.guiLoadingTexture.gameObject.SetActive(false);
			persistentData.guiSavingTexture.gameObject.SetActive(true);
		}
		else
		{
			persistentData.guiSavingTexture.gameObject.SetActive(false);
			persistentData.guiLoadingTexture.gameObject.SetActive(false);
		}				
		
		// Refresh cash
		if(persistentData.isPurchaseCompleted == true)
		{			
			cashLabel.text = persistentData.cash+"";
			
			if(cashSound != null)
			{
				cashSound.Play();
			}
								
			if(InAppPurchasePanel)
			{
				InAppPurchasePanel.SetActive(false);				
			}		
			
			HideDialogPanel();
									
			// These purchase and restore flags are one-shot: each is cleared after handling so its
			// dialog and sound happen only once.
			persistentData.isPurchaseCompleted = false;
		}
		else if (persistentData.isPurchaseEnded == true)
		{
			HideDialogPanel();
			
			persistentData.isPurchaseEnded = false;
		}			
		
		if(persistentData.isTransactionsRestored)
		{			
			if(persistentData.isRestoreSuccess)
			{			
				ShowDialogPanel("\n\nPurchases Restored.", true);
			}			
			else
			{	
				ShowDialogPanel("\n\nRestoring purchases Failed. Please Try Again Later.", true);
			}
			
			persistentData.isTransactionsRestored = false;
		}
		
		// The cash display is hidden whenever either the loading or the saving texture is visible.
		if(persistentData.guiLoadingTexture.gameObject.activeSelf == true || persistentData.guiSavingTexture.gameObject.activeSelf == true)
		{
			cashRootEnabled = false;
		}
		
		cashRoot.SetActive(cashRootEnabled);					
	}

	void Update() 
	{					
		UpdateUI();
	}

	#endregion

	#region LateUpdate
	
	void LateUpdate() 
	{
		if(pitchCamera == null || currentVehicle == null)
		{
			return;
		}
		
		// Dragging only turns the car once it has reached the active camera location's start
		// angle.
		if(rotateButtonPressed && pitchCamera.cameraLocations[pitchCamera.activeLocation].carHasReachedPosition)
		{			
			// Test for mouse
			if(Input.GetMouseButton(0) && Input.touchCount == 0)
			{			
				// The mouse axis is squared while keeping its sign, so small moves turn gently: an
				// axis of 2 gives 4 times yawSpeed, and an axis of -0.5 gives -0.25 times
				// yawSpeed.
				deltaYaw = Input.GetAxis("Mouse X")*Mathf.Abs(Input.GetAxis("Mouse X"))*yawSpeed;				
			}
			// If touch, replace rotation with touch
			else if(Input.touchCount == 1)
			{			
				deltaYaw = Input.GetTouch(0).deltaPosition.x*yawSpeed;
			}
			else
			{
				deltaYaw = 0.0f;
			}	
			
			// Limits the turn to 25 degrees each frame so a fast drag can't spin the car.
			deltaYaw = Mathf.Clamp(deltaYaw, -25.0f, 25.0f);
			
			yaw = yaw - deltaYaw;
		}
		else
		{	
			// While not dragging, the car is eased toward the location's set angle until it gets
			// there, and yaw and its smoothed copy are cleared.
			if(pitchCamera.cameraLocations[pitchCamera.activeLocation].attractorAroundY || !pitchCamera.cameraLocations[pitchCamera.activeLocation].carHasReachedPosition)
			{			
				yaw = 0.0f;
				yawSmoothed = 0.0f;
				
				// Set initial rotation
				currentVehicle.transform.rotation = Quaternion.Slerp(currentVehicle.transform.rotation, Quaternion.Euler(0.0f, pitchCamera.cameraLocations[pitchCamera.activeLocation].carEulerAngleY, 0.0f), Time.deltaTime*5.0f);	
				// The platform and spawn point follow only the car's Y rotation.
				rotatingPlatform.rotation = spawnPosition.transform.rotation = Quaternion.Euler(0.0f, currentVehicle.transform.rotation.eulerAngles.y, 0.0f);
				
				// Test if done
				float angleDifference = Quaternion.Angle(currentVehicle.transform.rotation, Quaternion.Euler(0.0f, pitchCamera.cameraLocations[pitchCamera.activeLocation].carEulerAngleY, 0.0f));
				// Within half a degree the car counts as arrived, and its current Y angle becomes
				// the base that later yaw and spin add to.
				if(angleDifference < 0.5f)
				{
					pitchCamera.cameraLocations[pitchCamera.activeLocation].carHasReachedPosition = true;
					originalEulerAngleY = currentVehicle.transform.eulerAngles.y;
				}				
			}
			
			if(mode == MenuMode.trackSelection || mode == MenuMode.careerSelection ||  mode == MenuMode.carSelection)
			{
				if(pitchCamera.isActive && pitchCamera.cameraOnPosition)
				{		
					// Clearing isActive makes the intro start only once per camera arrival.
					pitchCamera.isActive = false;					
					if(introSequence != null && introSequence.IsPlaying == false)
					{
						introSequence.Play();	
					}					
				}				
			}
		}			
				
		
		if(pitchCamera.cameraLocations[pitchCamera.activeLocation].carHasReachedPosition)
		{
			// Apply smoothing
			yawSmoothed = Mathf.SmoothDamp(yawSmoothed, yaw, ref pitchCamera.yawVelocity, pitchCamera.smoothTime);

			if(pitchCamera.cameraLocations[pitchCamera.activeLocation].stopCarRotation)
			{
				rotateSpeed = 0.0f;
			}
			else
			{
				// Without a stop flag rotateSpeed keeps decreasing, giving a steady automatic spin
				// added on top of the dragged yaw.
				rotateSpeed = rotateSpeed - Time.deltaTime*rotateFactor;
			}
			
			// Set vehicle rotation based on smoothed final rotation
			currentVehicle.transform.rotation = Quaternion.Euler(currentVehicle.transform.eulerAngles.x, originalEulerAngleY + yawSmoothed + rotateSpeed, currentVehicle.transform.eulerAngles.z);						
			rotatingPlatform.rotation = spawnPosition.transform.rotation = Quaternion.Euler(0.0f, currentVehicle.transform.rotation.eulerAngles.y, 0.0f);			
		}
	}
	
	#endregion

	#region OnButton
	void OnRotatePress()
	{
		// Dragging is allowed only where the active camera location enables it.
		if(pitchCamera.cameraLocations[pitchCamera.activeLocation].isDraggingEnabled == true)
		{
			rotateButtonPressed = true;
		}
	}
	
	void OnRotateRelease()
	{
		rotateButtonPressed = false;
	}
	
	void OnBuyClick()
	{
		// Marks the click as a purchase so OnNextClick does not treat it as starting a race;
		// OnNextClick clears the flag again.
		isBuying = true;
		OnNextClick();		
	}
	
	void OnNextClick()
	{		
		// In the customization screens a plain Next click means starting the race.
		if(mode != MenuMode.trackSelection && mode != MenuMode.careerSelection && mode != MenuMode.carSelection && !isBuying)
		{
			isStartRace = true;
		}
		
		// Track and career
		if(mode == MenuMode.trackSelection || mode == MenuMode.careerSelection)
		{	
			// Items marked paid-only open the free-version buy panel before any ownership check.
			if(onlyInPaidVersion && !persistentData.paidVersion)
			{
				ShowBuyPanelFreeVersion();	
			}
			else if(!isItemOwned && !persistentData.testMode)
			{
				if(persistentData.careerMode)
				{	
					string dialogMessage = "Locked\n\n";					
					// Reads the previous championship's name, so this needs a locked championship
					// that is not the first one.
					dialogMessage = dialogMessage + "You need the " + persistentData.championships[persistentData.selectedChampionship].minCupForPrevChampToUnlock + " Cup in " + persistentData.championships[persistentData.selectedChampionship-1].name + " Championship\n";					
					dialogMessage = dialogMessage + "to unlock " + persistentData.championships[persistentData.selectedChampionship].name + " Championship";
					
					ShowDialogPanel(dialogMessage, true);	
				}
				else
				{
					ShowBuyPanel();	
				}
			}
			else
			{	
				// Store camera position
				if(pitchCamera.cameraOnPosition)
				{
					targetPosition = Camera.main.transform.position;
					targetRotation = Camera.main.transform.rotation;				
					
					// The current camera pose is written into the last camera location.
					pitchCamera.cameraLocations[pitchCamera.cameraLocations.Length-1].position = targetPosition;
					pitchCamera.cameraLocations[pitchCamera.cameraLocations.Length-1].rotation = targetRotation;				
				}
				
				pitchCamera.isActive = true;
				
				if(introSequence != null && introSequence.IsPlaying == true)
				{
					introSequence.Pause();
				}
				
				nextButton.spriteName = "GO_button";
				
				if(mode == MenuMode.trackSelection)
				{
					// The cloud save runs only when the chosen track differs from the one already
					// stored in the cloud variables.
					if(Trollpants.CloudOnce.CloudVariables.selectedTrack != indexT)
					{
						persistentData.SaveLocalDataToCloud(-1, -1, -1, false);			
					}							
				}
				else if(mode == MenuMode.careerSelection)
				{
					if(Trollpants.CloudOnce.CloudVariables.selectedChampionship != indexCR)
					{
						persistentData.SaveLocalDataToCloud(-1, -1, -1, false);			
					}					
				}
				
				EnableCarSelection();					
			}			
		}
		// CAR CUSTOMIZATION
		else if (mode != MenuMode.carSelection)
		{			
			if(onlyInPaidVersion && !persistentData.paidVersion)
			{
				ShowBuyPanelFreeVersion();				
			}			
			else if(!isItemOwned)
			{					
				// An unowned item at race start asks for confirmation; otherwise the buy panel
				// opens.
				if(isStartRace)
				{
					ShowDialogAreYouSure();
				}
				else
				{					
					ShowBuyPanel();
				}
			}		
			else
			{					
				if(isSelectionChanged)
				{
					// A changed selection passes the vehicle index to the cloud save; otherwise it
					// saves only if the stored vehicle differs.
					persistentData.SaveLocalDataToCloud(indexC, -1, -1, false);					
				}
				else
				{
					if(Trollpants.CloudOnce.CloudVariables.selectedVehicle != indexC)
					{
						persistentData.SaveLocalDataToCloud(-1, -1, -1, false);			
					}
				}
				
				StartRace();			
			}
		}	
		
		isBuying = false;
	}
			
	void StartRace()
	{		
		// Records whether the body color or the vinyl was picked last, but only for an owned
		// selection in that screen.
		if(mode == MenuMode.bodyColorSelection && isBodyColorSelected && isItemOwned)
		{
			persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor = true;
		}
		else if(mode == MenuMode.vinylSelection && isVilynSelected && isItemOwned)
		{			
			persistentData.vehicles[indexC].customizations.isLastSelectionBodyColor = false;
		}	

		SaveLocalVehicleProfile();
		
		persistentData.inGame = true;
		
		// load	
		nextLevelLoading = true;				
		persistentData.ShowLoadingImage();
		
		// The car, music and UI are destroyed before UnloadUnusedAssets so their assets are no
		// longer referenced and can be freed.
		Destroy(currentVehicle);
		currentVehicle = null;
		
		Destroy(menuMusicIntro);
		Destroy(menuMusicLoop);
				
		uiRoot.gameObject.SetActive(false);
		Destroy(uiRoot);		
		uiRoot = null;		
		
		// Free resources
        Resources.UnloadUnusedAssets();
		
		Restore();		
			
		// Go to selected track			
		if(persistentData.paidVersion)
		{
			Application.LoadLevel(persistentData.tracks[indexT].levelIndex);	
		}
		else
		{	
			// A free-version level index of 0 means there is no separate free level, so the paid
			// level index is used.
			if(persistentData.tracks[indexT].levelIndexFreeVersion != 0)
			{
				Application.LoadLevel(persistentData.tracks[indexT].levelIndexFreeVersion);				
			}
			else
			{
				Application.LoadLevel(persistentData.tracks[indexT].levelIndex);
			}					
		}		
	}
	#endregion

	#region Leaderboard
	void LoadLeaderboard()
	{		
		// Sets the sort for the current race mode, then turns on its race-type toggle, or reloads
		// through SetLeaderboardRaceType if the toggle is already on. Free ride sets nothing and
		// leaves the previous sort.
		if(persistentData.raceMode == RaceMode.driftRace)
		{	
			Debug.Log("RaceMode.driftRace");
			
			sortField = "score";
			orderByKey = OrderByType.DESCENDING;
			
			if(!leaderboardDriftRaceChk.value)
			{
				leaderboardDriftRaceChk.value = true;
			}
			else
			{			
				SetLeaderboardRaceType();
			}				
		}
		else if(persistentData.raceMode == RaceMode.timeAttackRace)
		{			
			Debug.Log("RaceMode.timeAttackRace");
			
			sortField = "trackTime";
			orderByKey = OrderByType.ASCENDING;			
			
			if(!leaderboardTimeAttackRaceChk.value)
			{
				leaderboardTimeAttackRaceChk.value = true;
			}
			else
			{			
				SetLeaderboardRaceType();		
			}	
		}	
	}
		
	public void LoadLocalLeaderboard()
	{		
		loading = true;

		// On the first load, entries are read at indices 0, 1, 2 and so on until an empty
		// playerName marks the end.
		if(playerLocalScores.Count == 0)
		{
			Debug.Log("playerLocalScores.Count=0");
			
			for (i = 0;; i++)
			{
				MenuManager.PlayerLocalScore playerLocalScore = new MenuManager.PlayerLocalScore();
				
				playerLocalScore.playerName = PlayerPrefs.GetString("playerName" + i, string.Empty);		
				playerLocalScore.trackName = PlayerPrefs.GetString("trackName" + i);
				playerLocalScore.trackTime = PlayerPrefs.GetString("trackTime" + i);
				playerLocalScore.trackPoints = PlayerPrefs.GetInt("trackPoints" + i);
				playerLocalScore.selectedVehicle = PlayerPrefs.GetInt("selectedVehicle" + i);
				playerLocalScore.countryCode = PlayerPrefs.GetString("countryCode" + i);					
				playerLocalScore.createTime = PlayerPrefs.GetString("createTime" + i);						
								
				if(playerLocalScore.playerName == string.Empty)
				{
					break;
				}
				
				playerLocalScores.Add(playerLocalScore);
			}				
		}
		else
		{				
			Debug.Log("playerLocalScores.Count="+playerLocalScores.Count);
		
			// On later loads the list length is kept and each entry is read again from the same
			// keys.
			for (i = 0; i < playerLocalScores.Count; i++)
			{
				MenuManager.PlayerLocalScore tmp = playerLocalScores[i];
				
				tmp.playerName = PlayerPrefs.GetString("playerName" + i);		
				tmp.trackName = PlayerPrefs.GetString("trackName" + i);
				tmp.trackTime = PlayerPrefs.GetString("trackTime" + i);
				tmp.trackPoints = PlayerPrefs.GetInt("trackPoints" + i);
				tmp.selectedVehicle = PlayerPrefs.GetInt("selectedVehicle" + i);
				tmp.countryCode = PlayerPrefs.GetString("countryCode" + i);					
				tmp.createTime = PlayerPrefs.GetString("createTime" + i);		
				
				playerLocalScores[i] = tmp;
			
			}	
		}
		
		if(sortField == "score")
		{		
			playerLocalScores.Sort(delegate(MenuManager.PlayerLocalScore x, MenuManager.PlayerLocalScore y)
				{
					// Points are sorted highest first by comparing y to x.
					return y.trackPoints.CompareTo(x.trackPoints);
				});	
		}
		else if(sortField == "trackTime")
		{
			playerLocalScores.Sort(delegate(MenuManager.PlayerLocalScore x, MenuManager.PlayerLocalScore y)
				{
					// Times are compared as strings, so they order correctly only when they have
					// the same layout, for example "01:05.20" before "01:10.00".
					return x.trackTime.CompareTo(y.trackTime);
				});		
		}
		
		RenderListLeaderboard(playerLocalScores);		

		loading = false;		
	}
			
	public void SaveLocalLeaderboard()
	{		
		// The new entry is appended and the whole list is written back at indices 0 to Count-1, so
		// the keys stay continuous for LoadLocalLeaderboard.
		saving = true;
		
		MenuManager.PlayerLocalScore playerLocalScore = new MenuManager.PlayerLocalScore();
		
		playerLocalScore.playerName = persistentData.playerName;		
		playerLocalScore.trackName = persistentData.tracks[indexLead].id;
		playerLocalScore.trackTime = persistentData.tracks[indexLead].time;
		// The cast to int truncates any fractional points.
		playerLocalScore.trackPoints = (int)persistentData.tracks[indexLead].points;
		playerLocalScore.selectedVehicle = persistentData.selectedVehicle;
		playerLocalScore.countryCode = persistentData.countryDetection.countryCode;		
		playerLocalScore.createTime = System.DateTime.Now.ToString("MM-dd-yyyy");
		
		playerLocalScores.Add(playerLocalScore);
		
		for (i = 0; i < playerLocalScores.Count; i++)
		{					
			PlayerPrefs.SetString("playerName" + i, playerLocalScores[i].playerName);		
			PlayerPrefs.SetString("trackName" + i, playerLocalScores[i].trackName);
			PlayerPrefs.SetString("trackTime" + i, playerLocalScores[i].trackTime);
			PlayerPrefs.SetInt("trackPoints" + i, playerLocalScores[i].trackPoints);
			PlayerPrefs.SetInt("selectedVehicle" + i, playerLocalScores[i].selectedVehicle);
			PlayerPrefs.SetString("countryCode" + i, playerLocalScores[i].countryCode);	
			PlayerPrefs.SetString("createTime" + i, playerLocalScores[i].createTime);			
		}	
		
		PlayerPrefs.Save();	
		
		Debug.Log("SaveLocalLeaderboard");
		
		saving = false;
		
		// The leaderboard is redrawn only if it was being shown.
		if(renderScores)
		{		
			ShowAndRenderLeaderboard();
		}
	}
	
	public void LoadOnlineLeaderboard(string countryCode = "")
	{		
		Debug.Log("loading=" + loading);
		
		// Only one load runs at a time; loading stays true after this method returns and is not
		// cleared anywhere in this method.
		if(loading)
		{
			return;
		}
		
		loading = true;
		
		// Initialize the Query				
		com.shephertz.app42.paas.sdk.csharp.storage.Query q1 = QueryBuilder.Build("trackId", persistentData.tracks[indexLead].id,Operator.EQUALS);						
		if(countryCode != string.Empty)
		{			
			com.shephertz.app42.paas.sdk.csharp.storage.Query q2 = QueryBuilder.Build("countryCode", countryCode, Operator.EQUALS);			
			query = QueryBuilder.CompoundOperator(q1,Operator.AND, q2);
		}
		else
		{				
			query=q1;
		}		
					
		if(Application.isEditor)
		{	
			App42Log.SetDebug(Application.isEditor);
			Debug.Log(sortField);
			Debug.Log(orderByKey);
		}		
		
		// Asks for one page of leaderboardClonesNumber documents starting at startingPoint,
		// ordered by sortField in orderByKey order; results arrive through the callback object.
		storageService.FindDocsWithQueryPagingOrderBy(dbName, collectionName, query, leaderboardClonesNumber, startingPoint, sortField, orderByKey, new UnityLoadingCallBack (this));		
	}
	
	public void SaveOnlineLeaderboard()
	{		
		Debug.Log("saving=" + saving);
		
		// The same single-flight rule applies to saving; saving is cleared by the saving callback,
		// or here when the request can't be made.
		if(saving)
		{
			return;
		}
		
		saving = true;
								
		Debug.Log(persistentData.tracks[indexLead].id);		
		
		try
		{
			if(Application.isEditor)
			{	
				App42Log.SetDebug(true);
				Debug.Log(indexLead);			
				Debug.Log(persistentData.playerName);
				Debug.Log(persistentData.tracks[indexLead].id);
				Debug.Log(persistentData.tracks[indexLead].time);
				Debug.Log(persistentData.tracks[indexLead].points);
				Debug.Log(persistentData.selectedVehicle);
				Debug.Log(persistentData.countryDetection.countryCode);
				Debug.Log(persistentData.appId);
			}
		
			// Store				
			Dictionary<string, System.Object>  jsonDocument = new Dictionary<string, System.Object>();				
			
			// The truncated points are stored as "score", the field drift leaderboards sort on,
			// while "trackTime" serves time attack and "trackId" matches the load query.
			int trackPoints = (int)persistentData.tracks[indexLead].points;	
				
			jsonDocument.Add("playerName", persistentData.playerName);	
			jsonDocument.Add("trackId", persistentData.tracks[indexLead].id);
			jsonDocument.Add("trackTime", persistentData.tracks[indexLead].time);
			jsonDocument.Add("score", trackPoints);						
			jsonDocument.Add("vehicle", persistentData.selectedVehicle);
			jsonDocument.Add("countryCode", persistentData.countryDetection.countryCode);
			jsonDocument.Add("appId", persistentData.appId);			
							
			storageService.InsertJSONDocument(dbName, collectionName, jsonDocument, new UnitySavingCallBack (this));				
		}
		catch (com.shephertz.app42.paas.sdk.csharp.App42Exception ex)
        {            
			// Only App42 exceptions are caught here, and they release the saving guard at once.
			saving = false;
			Debug.LogError("SaveOnlineLeaderboard exception: " + ex.Message);
        }						
	}
	#endregion
}
