/*
 * Connects the options screen's sliders and paired toggles to PersistentData and to the obscured
 * player-prefs store. On Awake, if a PersistentData object exists, LoadOptions reads every stored
 * key into PersistentData and copies the values onto the controls. It then applies them to the
 * running scene through UpdateOptions. SaveOptions runs the other way: it copies control states
 * into PersistentData, applies them and writes them back to prefs. Every method other than Awake
 * uses persistentData without a null check, so the object must have been found first.
 */
using UnityEngine;

public class OptionsManager : MonoBehaviour
{
    public UISlider steerSensivitySld;
    public UISlider difficultySld;
    public UISlider musicVolumeSld;
    public UISlider soundsVolumeSld;
    /// <summary>
    /// Toggles come in pairs, one for each choice of a two-way setting. LoadOptions checks one
    /// member of each pair, and SaveOptions reads only one member (the Kmh, Online, On, Manual,
    /// Slider, Tilt or LowQuality toggle) to get the boolean.
    /// </summary>
    public UIToggle UnitKmhChk;
    public UIToggle UnitMphChk;
    public UIToggle leaderboardLocalChk;
    public UIToggle leaderboardOnlineChk;
    public UIToggle autoSubmitScoreOnChk;
    public UIToggle autoSubmitScoreOffChk;
    public UIToggle transmissionAutomaticChk;
    public UIToggle transmissionManualChk;
    public UIToggle throttleButtonChk;
    public UIToggle throttleSliderChk;
    public UIToggle autoThrottleOnChk;
    public UIToggle autoThrottleOffChk;
    public UIToggle newDriftHelperOnChk;
    public UIToggle newDriftHelperOffChk;
	public UIToggle steerButtonsChk;
    public UIToggle steerTiltChk;
    public UIToggle steerAssistOnChk;
    public UIToggle steerAssistOffChk;
    public UIToggle musicOnChk;
    public UIToggle musicOffChk;
    public UIToggle textureHighQualityChk;
    public UIToggle textureLowQualityChk;
    public UIToggle graphicEnanchementsOnChk;
    public UIToggle graphicEnanchementsOffChk;
    public UIToggle antiAliasOnChk;
    public UIToggle antiAliasOffChk;
    public UIToggle slowMotionOnChk;
    public UIToggle slowMotionOffChk;
    public UIToggle shadowsOnChk;
    public UIToggle shadowsOffChk;
    public UIToggle autoQualityOnChk;
    public UIToggle autoQualityOffChk;
    public UIToggle showGhostOnChk;
    public UIToggle showGhostOffChk;
    public UIToggle transparentGhostOnChk;
    public UIToggle transparentGhostOffChk;
    public UIToggle tiltHorizonOnChk;
    public UIToggle tiltHorizonOffChk;
    public UIToggle driftCameraOnChk;
    public UIToggle driftCameraOffChk;

	/// <summary>
	/// Camera choice, read from prefs at the end of LoadOptions and copied to PersistentData by
	/// SaveOptions; nothing in this class changes it.
	/// </summary>
	public int activeCameraIndex;
	
    public PersistentData persistentData;
    /// <summary>
    /// Sum of system RAM and video memory in megabytes; it is used only to pick defaults for the
    /// texture, enhancement and shadow keys.
    /// </summary>
    int totalMemory;
    /// <summary>
    /// Image effects on the main camera, found in Awake. Either may be null if the camera lacks
    /// that component, and UpdateOptions checks each one before switching it.
    /// </summary>
    [HideInInspector]
    public Kino.Bloom bloom;
    [HideInInspector]
    public Vignetting vignetting;
    /// <summary>
    /// Fetched in Awake from this object; UpdateOptions then adds or destroys it as autoQuality
    /// changes.
    /// </summary>
    QualityAdaption qualityAdaption;


    void Awake()
    {
        totalMemory = SystemInfo.systemMemorySize + SystemInfo.graphicsMemorySize;
        // The camera effects and QualityAdaption are looked up before LoadOptions runs, because
        // UpdateOptions switches them.
        persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;
        bloom = Camera.main.gameObject.GetComponent<Kino.Bloom>();
        vignetting = Camera.main.gameObject.GetComponent<Vignetting>();
        qualityAdaption = GetComponent<QualityAdaption>();
        // Without PersistentData the controls keep their scene values and nothing is applied.
        if (persistentData != null)
        {
            LoadOptions();
           
        }
    }
    public void LoadOptions()
    {
        // Prefs are read into PersistentData first, so each control below shows either the stored
        // value or that key's default.
        LoadOptionsFromPlayerPrefsObscured();
        steerSensivitySld.sliderValue = persistentData.steerSensivity;
        difficultySld.sliderValue = persistentData.difficulty;
        // Only one toggle of each pair is checked here; nothing in this method unchecks the other
        // one.
        if (persistentData.UnitKmh)
            UnitKmhChk.isChecked = true;
        else
            UnitMphChk.isChecked = true;
        if (persistentData.leaderboardOnlineWorld)
            leaderboardOnlineChk.isChecked = true;
        else
            leaderboardLocalChk.isChecked = true;
        if (persistentData.autoSubmitScore)
            autoSubmitScoreOnChk.isChecked = true;
        else
            autoSubmitScoreOffChk.isChecked = true;
        if (persistentData.transmissionManual)
            transmissionManualChk.isChecked = true;
        else
            transmissionAutomaticChk.isChecked = true;
        if (persistentData.throttleSlider)
            throttleSliderChk.isChecked = true;
        else
            throttleButtonChk.isChecked = true;
        if (persistentData.steerTilt)
            steerTiltChk.isChecked = true;
        else
            steerButtonsChk.isChecked = true;
        if (persistentData.steerAssist)
            steerAssistOnChk.isChecked = true;
        else
            steerAssistOffChk.isChecked = true;
        if (persistentData.autoThrottle)
            autoThrottleOnChk.isChecked = true;
        else
            autoThrottleOffChk.isChecked = true;
        if (persistentData.newDriftHelper)
            newDriftHelperOnChk.isChecked = true;
        else
            newDriftHelperOffChk.isChecked = true;
        if (persistentData.shadows)
            shadowsOnChk.isChecked = true;
        else
            shadowsOffChk.isChecked = true;
        if (persistentData.autoQuality)
            autoQualityOnChk.isChecked = true;
        else
            autoQualityOffChk.isChecked = true;
        if (persistentData.showGhost)
            showGhostOnChk.isChecked = true;
        else
            showGhostOffChk.isChecked = true;
        if (persistentData.transparentGhost)
            transparentGhostOnChk.isChecked = true;
        else
            transparentGhostOffChk.isChecked = true;
        if (persistentData.tiltHorizon)
            tiltHorizonOnChk.isChecked = true;
        else
            tiltHorizonOffChk.isChecked = true;
        if (persistentData.driftCamera)
            driftCameraOnChk.isChecked = true;
        else
            driftCameraOffChk.isChecked = true;

		
        musicVolumeSld.sliderValue = persistentData.musicVolume;
        soundsVolumeSld.sliderValue = persistentData.soundsVolume;
        if (persistentData.inGameMusic)
            musicOnChk.isChecked = true;
        else
            musicOffChk.isChecked = true;
        if (persistentData.textureLowQuality)
            textureLowQualityChk.isChecked = true;
        else
            textureHighQualityChk.isChecked = true;

        if (persistentData.graphicEnanchements)
            graphicEnanchementsOnChk.isChecked = true;
        else
            graphicEnanchementsOffChk.isChecked = true;
        if (persistentData.antiAlias)
            antiAliasOnChk.isChecked = true;
        else
            antiAliasOffChk.isChecked = true;
        if (persistentData.slowMotionEffect)
            slowMotionOnChk.isChecked = true;
        else
            slowMotionOffChk.isChecked = true;
        // Settings are applied only after the controls are filled. If autoQuality and
        // graphicEnanchements are both on while PersistentData's bloom and vignetting flags are
        // both off, UpdateOptions clears graphicEnanchements in PersistentData, but
        // graphicEnanchementsOnChk stays checked from above.
        UpdateOptions();

        // Reads the same key that LoadOptionsFromPlayerPrefsObscured already put into
        // PersistentData, this time into this component's own field, with 0 as the default.
        activeCameraIndex = CodeStage.AntiCheat.PlayerPrefsObscured.GetInt("activeCameraIndex", 0);
    }
    public void SaveOptions()
    {
        // Copies control states into PersistentData. Each boolean comes from one toggle of its
        // pair, so a pair with neither toggle checked saves false.
        persistentData.steerSensivity = steerSensivitySld.sliderValue;
        persistentData.difficulty = difficultySld.sliderValue;
        persistentData.musicVolume = musicVolumeSld.sliderValue;
        persistentData.soundsVolume = soundsVolumeSld.sliderValue;
        persistentData.inGameMusic = musicOnChk.isChecked;
        persistentData.UnitKmh = UnitKmhChk.isChecked;
        persistentData.leaderboardOnlineWorld = leaderboardOnlineChk.isChecked;
        persistentData.autoSubmitScore = autoSubmitScoreOnChk.isChecked;
        persistentData.transmissionManual = transmissionManualChk.isChecked;
        persistentData.throttleSlider = throttleSliderChk.isChecked;
        persistentData.steerTilt = steerTiltChk.isChecked;
        persistentData.steerAssist = steerAssistOnChk.isChecked;
        persistentData.autoThrottle = autoThrottleOnChk.isChecked;
        persistentData.newDriftHelper = newDriftHelperOnChk.isChecked;
        persistentData.textureLowQuality = textureLowQualityChk.isChecked;
        persistentData.graphicEnanchements = graphicEnanchementsOnChk.isChecked;
        persistentData.antiAlias = antiAliasOnChk.isChecked;
        persistentData.slowMotionEffect = slowMotionOnChk.isChecked;
        persistentData.shadows = shadowsOnChk.isChecked;
        persistentData.autoQuality =autoQualityOnChk.isChecked;
        persistentData.showGhost = showGhostOnChk.isChecked;
        persistentData.transparentGhost = transparentGhostOnChk.isChecked;
        persistentData.tiltHorizon = tiltHorizonOnChk.isChecked;
        persistentData.driftCamera = driftCameraOnChk.isChecked;

		persistentData.activeCameraIndex = activeCameraIndex;
		
        // The settings are applied before writing, so any change UpdateOptions makes to
        // graphicEnanchements is the value that gets stored.
        UpdateOptions();
        SaveOptionsToPlayerPrefsObscured();
    }
    public void UpdateOptions()
    {
        // A masterTextureLimit of 1 makes Unity skip the top mipmap level, so textures are used at
        // half width and height; 0 uses full size.
        if (persistentData.textureLowQuality)
            QualitySettings.masterTextureLimit = 1;
        else
            QualitySettings.masterTextureLimit = 0;            
        // Only lights that exist in the scene at this call are changed. A Light created later
        // keeps its own shadow setting until UpdateOptions runs again.
        if (persistentData.shadows)
        {
            Light[] lights = FindObjectsOfType(typeof(Light) )as  Light[];
            foreach (Light item in lights)
            {
                item.shadows = LightShadows.Soft;
            }
        }
        else 
        {
            Light[] lights = FindObjectsOfType(typeof(Light)) as Light[];
            foreach (Light item in lights)
            {
                item.shadows = LightShadows.None;
            }
        }
        // With autoQuality off, enhancements turn both effects on. With it on, each effect follows
        // PersistentData's own bloom and vignetting flags, which this class never sets. If both
        // flags are off, the enhancements setting itself is switched off in PersistentData.
        if (persistentData.graphicEnanchements)
        {            
            if (!persistentData.autoQuality)
            {
                if (bloom != null)
                    bloom.enabled = true;
                if (vignetting != null)
                    vignetting.enabled = true;
            }
            else
            {
                if (bloom != null)
                    bloom.enabled = persistentData.bloom;
                if (vignetting != null)
                    vignetting.enabled = persistentData.vignetting;
                if (!persistentData.bloom && !persistentData.vignetting)
                    persistentData.graphicEnanchements = false;
            }
        }
        else
        {
            if (bloom != null)
                bloom.enabled = false;
            if (vignetting != null)
                vignetting.enabled = false;
        }
        // Keeps at most one QualityAdaption on this object. Destroy takes effect at the end of the
        // frame, after which Unity's null check on the field is true, so a later call with
        // autoQuality on adds a new one.
        if (persistentData.autoQuality)
        {
            if (qualityAdaption == null)
                qualityAdaption = gameObject.AddComponent<QualityAdaption>();            
        }
        else if (qualityAdaption != null)
        {
            Destroy(qualityAdaption);
        }
        
    }
    /// <summary>
    /// Each read falls back to the given default when the key is absent. Booleans are stored as
    /// strings, and bool.Parse reads them case-insensitively, so the "True" and "False" written by
    /// SaveOptionsToPlayerPrefsObscured read back correctly. Any other stored text makes bool.Parse
    /// throw, and loading stops at that key.
    /// </summary>
    public void LoadOptionsFromPlayerPrefsObscured()
    {
        persistentData.steerSensivity = CodeStage.AntiCheat.PlayerPrefsObscured.GetFloat("steerSensivity", 0.5f);
        persistentData.difficulty = CodeStage.AntiCheat.PlayerPrefsObscured.GetFloat("difficulty", 0.5f);
        persistentData.musicVolume = CodeStage.AntiCheat.PlayerPrefsObscured.GetFloat("musicVolume", 1f);
        persistentData.soundsVolume = CodeStage.AntiCheat.PlayerPrefsObscured.GetFloat("soundsVolume", 1f);
        // Keys such as inGame_Music and leaderboardOnline differ from the field names. Load and
        // save must keep using the same strings, or stored values are not found.
        persistentData.inGameMusic = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("inGame_Music", "true"));
        persistentData.UnitKmh = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("UnitKmh", "true"));
        persistentData.leaderboardOnlineWorld = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("leaderboardOnline", "true"));
        persistentData.autoSubmitScore = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("autoSubmitScore", "true"));
        persistentData.transmissionManual = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("transmissionManual", "false"));
        persistentData.throttleSlider = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("throttleSlider", "false"));
        persistentData.autoThrottle = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("autoThrottle", "false"));
        persistentData.newDriftHelper = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("newDriftHelper", "false"));
        persistentData.steerTilt = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("steerTilt", "true"));
        persistentData.steerAssist = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("steerAssist", "true"));
        // Defaults for texture quality, enhancements and shadows depend on memory. With
        // memoryThreshold 1024, a total of 3072 MB is above 2048, so textures default to full
        // quality and enhancements and shadows to on; a total of 2048 MB or less gives the
        // opposite. A stored value overrides these defaults.
        string lowQuality = "true"; string threeD= "false";
        if (totalMemory > persistentData.memoryThreshold * 2)
        {
            lowQuality = "false"; threeD = "true";
        }
        persistentData.textureLowQuality = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("textureLowQuality", lowQuality));
        persistentData.graphicEnanchements = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("graphicEnanchements", threeD));
        persistentData.antiAlias = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("antiAlias", "false"));
        persistentData.slowMotionEffect = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("slowMotionEffect", "true"));
        persistentData.shadows = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("shadows", threeD));
        persistentData.autoQuality = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("autoQuality", "true"));
        persistentData.showGhost = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("showGhost", "true"));
        persistentData.transparentGhost = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("transparentGhost", "true"));
        persistentData.tiltHorizon = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("tiltHorizon", "true"));
        persistentData.driftCamera = bool.Parse(CodeStage.AntiCheat.PlayerPrefsObscured.GetString("driftCamera", "false"));

		persistentData.activeCameraIndex = CodeStage.AntiCheat.PlayerPrefsObscured.GetInt("activeCameraIndex", 0);
    }
    /// <summary>
    /// Booleans are saved in string form, because concatenating a bool with string.Empty gives
    /// "True" or "False".
    /// </summary>
    public void SaveOptionsToPlayerPrefsObscured()
    {
        CodeStage.AntiCheat.PlayerPrefsObscured.SetFloat("steerSensivity", persistentData.steerSensivity);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetFloat("difficulty", persistentData.difficulty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetFloat("musicVolume", persistentData.musicVolume);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetFloat("soundsVolume", persistentData.soundsVolume);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("inGame_Music", persistentData.inGameMusic + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("UnitKmh", persistentData.UnitKmh + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("leaderboardOnline", persistentData.leaderboardOnlineWorld + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("autoSubmitScore", persistentData.autoSubmitScore + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("transmissionManual", persistentData.transmissionManual + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("throttleSlider", persistentData.throttleSlider + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("autoThrottle", persistentData.autoThrottle + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("newDriftHelper", persistentData.newDriftHelper + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("steerTilt", persistentData.steerTilt + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("steerAssist", persistentData.steerAssist + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("textureLowQuality", persistentData.textureLowQuality + string.Empty);  
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("graphicEnanchements", persistentData.graphicEnanchements + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("antiAlias", persistentData.antiAlias + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("slowMotionEffect", persistentData.slowMotionEffect + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("shadows", persistentData.shadows + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("autoQuality", persistentData.autoQuality + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("showGhost", persistentData.showGhost + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("transparentGhost", persistentData.transparentGhost + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("tiltHorizon", persistentData.tiltHorizon + string.Empty);
        CodeStage.AntiCheat.PlayerPrefsObscured.SetString("driftCamera", persistentData.driftCamera + string.Empty);

		CodeStage.AntiCheat.PlayerPrefsObscured.SetInt("activeCameraIndex", persistentData.activeCameraIndex);
		
        // Save commits the keys written above to the platform's prefs storage.
        CodeStage.AntiCheat.PlayerPrefsObscured.Save();
    }
}
