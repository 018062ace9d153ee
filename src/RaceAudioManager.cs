/*
 * Creates positioned 3D sources for race sound effects and plays a playlist of background tracks
 * loaded by name from Resources. Start builds one child source per assigned clip and sets up this
 * object's own AudioSource for music. Update starts the next track whenever the current one ends,
 * either in order or shuffled. It also hides the track title after five seconds. UI slider
 * callbacks change the music and effects volumes live, and the cancel callback restores both from
 * the persistent data.
 */
using UnityEngine;

/// <summary>
///Plays Sounds on a 3D space and manages Background Music for In-Game Menu.  
///</summary>

public class RaceAudioManager : MonoBehaviour 
{
	public AudioClip raceCountDown;
	public AudioClip raceCheckPoint;
	public AudioClip raceStart;
	public AudioClip raceWon;
	public AudioClip raceLost;
	public AudioClip pointsEarned;
	public GameObject backgroundMusicTitle;
	private UILabel backgroundMusicLabel;
	private UISprite speakerSprite;
	public string[] backgroundMusics;
	public int musicIndex;
	public bool loopBackgroundMusic;
	public bool RandomizeBackgroundMusic;
	public PersistentData persistentData;

	[HideInInspector]
	public AudioSource raceCountDownSource; 

	public float raceCountDownVolume = 1.0f; 
	public float raceCountDownPitch = 1.0f; 

	[HideInInspector]
	public AudioSource raceCheckPointSource;

	public float raceCheckPointVolume = 1.0f; 
	public float raceCheckPointPitch = 1.0f; 

	[HideInInspector]
	public AudioSource raceStartSource;

	public float raceStartVolume = 1.0f; 
	public float raceStartPitch = 1.0f; 

	[HideInInspector]
	public AudioSource raceWonSource;

	public float raceWonVolume = 1.0f; 
	public float raceWonPitch = 1.0f; 

	[HideInInspector]
	public AudioSource raceLostSource;

	public float raceLostVolume = 1.0f; 
	public float raceLostPitch = 1.0f; 

	[HideInInspector]
	public AudioSource pointsEarnedSource; 

	public float pointsEarnedVolume = 1.0f; 
	public float pointsEarnedPitch = 1.0f; 

	[HideInInspector]
	public AudioSource backgroundMusicSource; 
	public float backgroundMusicVolume = 1.0f; 
	private bool timerStarted;
	private float timer;
	private int randomIndex;
	/// <summary>
	/// Count of tracks started so far. In order mode it is also the index of the next track.
	/// </summary>
	private int i;
	private int nextRandomIndex;

	/// <summary>
	/// Each effect gets its own child GameObject named after the clip. The sounds slider
	/// (AudioListener.volume) sets their volume, as ignoreListenerVolume stays off.
	/// </summary>
	AudioSource CreateAudioSource(AudioClip clip, bool loop, bool playImmediately, float volume, float pitch, Vector3 position)	
	{
		// Position is local to the manager, so Vector3.zero places the sound on it. Distances 4 to
		// 80 set the 3D falloff range, and playOnAwake is off so nothing plays unless
		// playImmediately is set or a caller plays the source.
		GameObject go = new GameObject(clip.name);
		go.transform.parent = transform;
		go.transform.localPosition = position;
		go.transform.localRotation = Quaternion.identity;
		go.AddComponent(typeof(AudioSource));
		go.audio.clip = clip;
		go.audio.minDistance = 4;
		go.audio.maxDistance = 80;
		go.audio.volume = volume;
		go.audio.pitch = pitch;
		go.audio.playOnAwake = false;
		go.audio.loop = loop;
		go.audio.ignoreListenerVolume = false;

		if (playImmediately)
		{
			go.audio.Play();
		}

		return go.audio;

	}

	

	void Awake()
	{
		persistentData= FindObjectOfType(typeof(PersistentData)) as PersistentData;

		if (persistentData!=null)
		{
			// Seeds the shuffle with the stored index, so the first shuffled track differs from
			// the one stored there.
			randomIndex= persistentData.randomIndex;
		}
	}

	void OnEnable()
	{

	}

	void Start()
	{

		// Each source is built only if its clip is assigned and no source exists yet. A missing
		// clip leaves its source null.
		if (raceCountDown != null && raceCountDownSource == null) 
		{	
			raceCountDownSource = CreateAudioSource(raceCountDown, false, false, raceCountDownVolume, raceCountDownPitch, Vector3.zero);
		}


		if (raceCheckPoint != null && raceCheckPointSource == null) 
		{	
			raceCheckPointSource = CreateAudioSource(raceCheckPoint, false, false, raceCheckPointVolume, raceCheckPointPitch, Vector3.zero);
		}

		if (raceWon != null && raceWonSource == null)
		{	
			raceWonSource = CreateAudioSource(raceWon, false, false, raceWonVolume, raceWonPitch, Vector3.zero);
		}

		if (raceLost != null && raceLostSource == null)
		{	
			raceLostSource = CreateAudioSource(raceLost, false, false, raceLostVolume, raceLostPitch, Vector3.zero);
		}

		if (raceStart != null && raceStartSource == null)
		{	
			raceStartSource = CreateAudioSource(raceStart, false, false, raceStartVolume, raceStartPitch, Vector3.zero);
		}

		if (pointsEarned != null && pointsEarnedSource == null)
		{	
			pointsEarnedSource = CreateAudioSource(pointsEarned, false, false, pointsEarnedVolume, pointsEarnedPitch, Vector3.zero);
		}

		//Instance and initialize the background music
		if (backgroundMusics.Length!=0 && persistentData!=null)
		{
			// Music uses the AudioSource already on this object. For example, a musicVolume of 0.5
			// and a backgroundMusicVolume of 0.8 give 0.4. Loop is off so Update can see the end
			// of a track and pick the next one. ignoreListenerVolume keeps the sounds slider from
			// changing the music.
			backgroundMusicSource= gameObject.GetComponent<AudioSource>();
			backgroundMusicSource.minDistance = 4;
			backgroundMusicSource.maxDistance = 80;
			backgroundMusicSource.volume = persistentData.musicVolume* backgroundMusicVolume;
			backgroundMusicSource.pitch = 1;
			backgroundMusicSource.playOnAwake = false;
			backgroundMusicSource.loop = false;
			backgroundMusicSource.ignoreListenerVolume =true;
		}

		if (backgroundMusicTitle!=null)
		{
			backgroundMusicLabel= backgroundMusicTitle.GetComponentInChildren<UILabel>();
			speakerSprite=backgroundMusicTitle.GetComponentInChildren<UISprite>();
		}

	}

	void PlayMusic()
	{
		if (RandomizeBackgroundMusic)
		{
			// With more than one track, the loop rerolls until the pick differs from the last one.
			// With 3 tracks after index 1, it yields 0 or 2. A single track always gives 0.
			nextRandomIndex= backgroundMusics.Length > 1 ? randomIndex : 0;

			if (backgroundMusics.Length > 1)
			{
				while (nextRandomIndex == randomIndex)
				{
					nextRandomIndex= Random.Range(0,backgroundMusics.Length);
				}
			}

			randomIndex= nextRandomIndex;

			if (persistentData!=null)
			{
				persistentData.randomIndex=randomIndex;
			}

			musicIndex=randomIndex;

		}
		else
		{
			// Sequential mode plays tracks in array order; i is the index of the next track.
			musicIndex=i;
		}

		// The clip is loaded by its Resources path. Unloading unused assets afterwards frees clips
		// that nothing references any more.
		backgroundMusicSource.clip =Resources.Load(backgroundMusics[musicIndex]) as AudioClip;
		
		Resources.UnloadUnusedAssets();
		
		if (backgroundMusicTitle!=null)
		{
			backgroundMusicTitle.SetActive(true);
			// Underscores are shown as spaces, so "Track_One" reads "Track One".
			backgroundMusicLabel.text= backgroundMusicSource.clip.name.Replace("_"," ");
			timer=0;
			timerStarted=true;
		}
		
		
		//Plays the music
		backgroundMusicSource.Play();
		// i also advances in shuffle mode, so there too playback stops after as many tracks as the
		// list holds unless looping is on.
		i +=1;
	}

	void Update()
	{
		// The music source is set only when Start found tracks and persistent data. While the
		// listener is paused, neither the title timer nor the playlist advances.
		if (backgroundMusicSource!=null  && !AudioListener.pause)
		{
		
			if (persistentData.inGameMusic)
			{

				if (timerStarted)
				{
					timer+=Time.deltaTime;
					
					if (timer>=5)
					{
						if (backgroundMusicTitle!=null) backgroundMusicTitle.SetActive(false);
						timerStarted=false;
					}
				}

				// Makes sure that the next music starts after the current one is	finished playing
				if (!backgroundMusicSource.isPlaying)
				{

					// The list has run out. Looping starts over at the first track.
					if (i==backgroundMusics.Length)
					{
					    // Without looping, nothing more plays once the last track ends.
					    if (loopBackgroundMusic)
					    {
							i = 0;
						
							PlayMusic();
					    }
					}
					else
					{
						PlayMusic();
					}
				}

			}
			else
			{
				// If the music is turned off, set the background music off and hide the title
				if (backgroundMusicSource.isPlaying)
				{
					backgroundMusicSource.Stop();
				}

				if (backgroundMusicTitle!=null)
				{
					backgroundMusicTitle.SetActive(false);
				}
			}
		}

	}

	public void OnSliderMusicVolumeChange()
    {
		if (backgroundMusicSource!=null)
		{
       		// The callback scales the value of the firing slider by backgroundMusicVolume. The new
       		// value is not written to the persistent data here.
       		backgroundMusicSource.volume = UIProgressBar.current.value*backgroundMusicVolume;
		}
    }

	public void OnSliderSoundsVolumeChange()
	{
		// This is the global listener volume, so it scales every effect source but not the music.
		AudioListener.volume=UIProgressBar.current.value;
	}
    public void OnCancelVolumeChange()
    {

		if (backgroundMusicSource!=null)
		{
       		// Restores both volumes from the stored settings, undoing any slider changes not saved
       		// there.
       		backgroundMusicSource.volume = persistentData.musicVolume*backgroundMusicVolume;
		}

		AudioListener.volume=	persistentData.soundsVolume;
    }



	   
}
