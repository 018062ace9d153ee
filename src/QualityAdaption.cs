/*
 * Measures the average framerate over fixed intervals and, while auto quality stays on, turns off
 * one graphics option per slow interval. Update feeds each frame's rate into a running mean, and
 * the AdaptQuality coroutine reads it, acts, and then resets it. Options are dropped in a fixed
 * order: bloom, then vignetting, then shadows. After that the component destroys itself.
 */
using UnityEngine;
using System.Collections;

///<summary>
///Dynamic scale some quality settings based on average framerate.
///</summary>

public class QualityAdaption : MonoBehaviour {
	private int numberOfDataPoints;
	private float currentAverageFps;
	private float oldAverageFps;
	private float averageFps;
	private float deltaFps;
	private int stability;
	private bool lastMovementWasDown;
	private int flickering;
	public OptionsManager optionsManager;
	public float timeInterval= 4.0f;
	public float lowerFPSThreshold= 25.0f;
	private string postEffectText= string.Empty;

	void Start () 
	{
		optionsManager= FindObjectOfType(typeof(OptionsManager)) as OptionsManager;

		StartCoroutine(AdaptQuality());
	}

	void Update () 
	{
	
		if (Time.deltaTime!=0)
		{
			// The zero check avoids dividing by zero on a frame with no elapsed time.
			averageFps=UpdateCumulativeAverageFPS(1/Time.deltaTime);
		}
	}

	float UpdateCumulativeAverageFPS(float newFPS)
	{
		numberOfDataPoints++;
		// Incremental mean that needs no list of samples. For frames at 30 and then 20 fps, the
		// first step gives 30 and the second gives 30 + (20 - 30) / 2 = 25.
		currentAverageFps+=(newFPS-currentAverageFps)/numberOfDataPoints;

		return currentAverageFps;
	}


	IEnumerator AdaptQuality()
	{
		// The flag is checked before each wait, so turning auto quality off ends the coroutine
		// after the current interval.
		while (optionsManager.persistentData.autoQuality)
		{
			yield return new WaitForSeconds(timeInterval);

			if (oldAverageFps!=0)
			{
				deltaFps= averageFps-oldAverageFps;
			}

			oldAverageFps= averageFps;

			if (Debug.isDebugBuild)
				Debug.Log("Current Average Framerate is: "+averageFps);

			// A zero average means no frames were sampled, so it is not treated as slow.
			if (averageFps<lowerFPSThreshold && averageFps!=0)
			{
				if (optionsManager.persistentData.graphicEnanchements)
				{
					if (optionsManager.bloom.enabled)
					{
						optionsManager.persistentData.bloom= false;
						postEffectText="bloom";
					}
					else
						if (optionsManager.vignetting.enabled)
					{
						optionsManager.persistentData.vignetting=false;
						postEffectText="vignetting";
						// Vignetting is the last enhancement, so clearing this flag moves the next
						// slow interval on to shadows.
						optionsManager.persistentData.graphicEnanchements=false;
					}

					stability--;
					optionsManager.UpdateOptions();
					optionsManager.SaveOptionsToPlayerPrefsObscured();

					if (Debug.isDebugBuild)
						Debug.Log("Reducing Quality Level, now "+postEffectText+" is disabled");

				}
				else
					if (optionsManager.persistentData.shadows)
				{
					optionsManager.persistentData.shadows=false;
					stability--;
					optionsManager.UpdateOptions();
					optionsManager.SaveOptionsToPlayerPrefsObscured();

					if (Debug.isDebugBuild)
						Debug.Log("Reducing Quality Level, now soft shadows is disabled");
				}
				else
					{
					//Nothing else to reduce so just destroy
					if (Debug.isDebugBuild)
						Debug.Log ("Nothing else to do,destroying");

					// Removes only this component. Its coroutine stops with it.
					Destroy(this);
				}
			}

			// Resetting here makes each interval average only its own frames, not the whole
			// session.
			numberOfDataPoints=0;
			currentAverageFps=0;

		}

	}

}
