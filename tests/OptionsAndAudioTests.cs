/*
 * Checks how the options screen, quality settings and race audio react to the shared persistent
 * data and to scripted frames. Options builds the race scene and caches the data object, the bloom
 * and vignetting effects and the light, so the tests can change data fields and then read the
 * effects back. Audio builds an audio manager with generated clips registered by name, and Songs
 * records each change of background clip frame by frame. Between scenes, Engine.Reset clears state
 * while keeping the preferences path, so values saved in one load can be checked in the next.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class OptionsAndAudioTests : EngineTest
{
    /// <summary>
    /// Fields shared between a scene builder and the test, filled while the scene loads.
    /// </summary>
    PersistentData data;
    Kino.Bloom bloom;
    Vignetting vignetting;
    Light sun;

    /// <summary>
    /// Two tracks are made, and only the second has inverseDirection set, so index 0 is a normal
    /// track and index 1 an inverse one.
    /// </summary>
    PersistentData Data()
    {
        data = Make("Data").AddComponent<PersistentData>();
        PersistentData.Track track = new PersistentData.Track();
        data.tracks = new PersistentData.Track[] { track, new PersistentData.Track() };
        data.tracks[1].inverseDirection = true;
        return data;
    }

    // The race scene as the example's host builds it, with its options panel.
    OptionsManager Options()
    {
        Engine.LoadScene(delegate { Scenes.Build(1); });
        data = (PersistentData)Object.FindObjectOfType(typeof(PersistentData));
        bloom = Camera.main.GetComponent<Kino.Bloom>();
        vignetting = Camera.main.GetComponent<Vignetting>();
        sun = (Light)Object.FindObjectOfType(typeof(Light));
        return (OptionsManager)Object.FindObjectOfType(typeof(OptionsManager));
    }

    [Fact]
    public void OptionsLoadIntoTheWidgetsAndSaveBackForTheNextLoad()
    {
        // With 1000 for system memory, the first load is expected to pick low texture quality,
        // effects off and shadows off, with a steering sensitivity of 0.5 and km/h.
        SystemInfo.systemMemorySize = 1000;
        OptionsManager options = Options();
        Assert.Equal(0.5f, options.steerSensivitySld.value);
        Assert.True(options.textureLowQualityChk.value);
        Assert.True(options.graphicEnanchementsOffChk.value);
        Assert.True(options.shadowsOffChk.value);
        Assert.True(options.UnitKmhChk.value);
        Assert.False(options.UnitMphChk.value);

        options.steerSensivitySld.value = 0.8f;
        options.UnitMphChk.value = true;
        options.shadowsOnChk.value = true;
        // SaveOptions is expected to write the widget values into the data and apply shadows to
        // the light straight away.
        options.gameObject.SendMessage("SaveOptions");
        Assert.False(data.UnitKmh);
        Assert.Equal(LightShadows.Soft, sun.shadows);

        Engine.Reset(prefsPath);
        // The second load reports 4000 for memory, yet low texture quality stays checked, so the
        // saved choice takes precedence over the memory-based default.
        SystemInfo.systemMemorySize = 4000;
        options = Options();
        Assert.Equal(0.8f, options.steerSensivitySld.value);
        Assert.True(options.UnitMphChk.value);
        Assert.True(options.shadowsOnChk.value);
        Assert.True(options.textureLowQualityChk.value);
        Assert.Equal(0.8f, data.steerSensivity);
    }

    [Fact]
    public void UpdateOptionsAppliesQualityEffectsAndAutoQuality()
    {
        // With 4000 for memory, the load is expected to leave full-size textures, soft shadows and
        // an automatic quality component on the options object.
        SystemInfo.systemMemorySize = 4000;
        OptionsManager options = Options();
        Assert.Equal(0, QualitySettings.masterTextureLimit);
        Assert.Equal(LightShadows.Soft, sun.shadows);
        Assert.NotNull(options.GetComponent<QualityAdaption>());

        // Turning bloom off disables only Bloom; turning vignetting off as well clears the
        // combined enhancements flag.
        data.bloom = false;
        options.UpdateOptions();
        Assert.False(bloom.enabled);
        Assert.True(vignetting.enabled);
        data.vignetting = false;
        options.UpdateOptions();
        Assert.False(data.graphicEnanchements);

        // With auto quality off, low texture quality gives a master texture limit of 1 and shadows
        // off gives none. The quality component is only expected to be gone after the next frame.
        data.graphicEnanchements = true;
        data.autoQuality = false;
        data.textureLowQuality = true;
        data.shadows = false;
        options.UpdateOptions();
        Assert.True(bloom.enabled && vignetting.enabled);
        Assert.Equal(1, QualitySettings.masterTextureLimit);
        Assert.Equal(LightShadows.None, sun.shadows);
        Engine.Step();
        Assert.Null(options.GetComponent<QualityAdaption>());

        // With the combined flag cleared, both effects are off whatever their own flags hold.
        data.graphicEnanchements = false;
        options.UpdateOptions();
        Assert.False(bloom.enabled || vignetting.enabled);
    }

    [Fact]
    public void AutoQualityStepsDownBloomVignettingThenShadowsWhileSlowThenRemovesItself()
    {
        SystemInfo.systemMemorySize = 4000;
        OptionsManager options = Options();
        // At 0.1 s per frame the game counts as slow. Around 4.5 s bloom goes off, around 8.5 s
        // vignetting goes off, around 12.5 s shadows go off and "False" is stored in PlayerPrefs,
        // and around 16.5 s the component is removed.
        Engine.frameTime = 0.1f;
        Engine.Run(45);
        Assert.False(bloom.enabled);
        Assert.True(vignetting.enabled);
        Engine.Run(40);
        Assert.False(vignetting.enabled);
        Assert.False(data.graphicEnanchements);
        Assert.True(data.shadows);
        Engine.Run(40);
        Assert.False(data.shadows);
        Assert.Equal("False", PlayerPrefs.GetString("shadows"));
        Assert.NotNull(options.GetComponent<QualityAdaption>());
        Engine.Run(40);
        Assert.Null(options.GetComponent<QualityAdaption>());
    }

    [Fact]
    public void OkButtonPointsAtTheScenesOptionsManager()
    {
        // The Ok button is built after the scene, so its message target has to be found and set by
        // SetOkButtonOptionsMenu when that component is added.
        OptionsManager options = Options();
        GameObject ok = Make("Ok");
        UIButtonMessage message = ok.AddComponent<UIButtonMessage>();
        ok.AddComponent<SetOkButtonOptionsMenu>();
        Assert.Equal(options.gameObject, message.target);
    }

    [Fact]
    public void StartAndFinishParticlesSwapColoursOnAnInverseTrack()
    {
        Data();
        // The normal track is expected to start the particle in the start colour and the inverse
        // track in the end colour, and it plays in both cases.
        for (int track = 0; track < 2; track++)
        {
            data.selectedTrack = track;
            ParticleSystem particle = null;
            Engine.LoadScene(delegate
            {
                particle = Make("Start").AddComponent<ParticleSystem>();
                ParticleColorChanger changer = particle.gameObject.AddComponent<ParticleColorChanger>();
                changer.startRaceColor = Color.green;
                changer.endRaceColor = Color.red;
            });
            Assert.Equal(track == 0 ? Color.green : Color.red, particle.startColor);
            Assert.True(particle.isPlaying);
        }
    }

    /// <summary>
    /// Song i is a one-channel clip of 10 + 100 * i samples at 10 Hz, lasting 1, 11, 21 and so on
    /// seconds. Each clip is stored in Resources.folder under the name listed in backgroundMusics.
    /// </summary>
    RaceAudioManager Audio(bool random, bool loop, int songs)
    {
        RaceAudioManager audio = null;
        Engine.LoadScene(delegate
        {
            Data();
            data.inGameMusic = true;
            data.musicVolume = 0.5f;
            data.soundsVolume = 0.7f;
            GameObject go = Make("Audio");
            go.AddComponent<AudioSource>().playOnAwake = false;
            audio = go.AddComponent<RaceAudioManager>();
            audio.raceStart = AudioClip.Create("Start", 10, 1, 10, false);
            audio.raceWon = AudioClip.Create("Won", 10, 1, 10, false);
            audio.backgroundMusics = new string[songs];
            for (int i = 0; i < songs; i++)
            {
                audio.backgroundMusics[i] = "Song_" + i;
                Resources.folder["Song_" + i] = AudioClip.Create("Song_" + i, 10 + 100 * i, 1, 10, false);
            }
            audio.RandomizeBackgroundMusic = random;
            audio.loopBackgroundMusic = loop;
            audio.backgroundMusicVolume = 0.8f;
            audio.backgroundMusicTitle = Make("Title");
            Make("Label", audio.backgroundMusicTitle.transform).AddComponent<UILabel>();
        });
        return audio;
    }

    /// <summary>
    /// Steps the engine a set number of frames and records the name of each new clip, so a clip
    /// that keeps playing is counted once.
    /// </summary>
    List<string> Songs(RaceAudioManager audio, int frames)
    {
        List<string> played = new List<string>();
        AudioClip last = null;
        for (int i = 0; i < frames; i++)
        {
            Engine.Step();
            if (audio.backgroundMusicSource.clip != last) played.Add((last = audio.backgroundMusicSource.clip).name);
        }
        return played;
    }

    [Fact]
    public void MusicPlaysInOrderWithOrWithoutLoopingAndRandomlyWithoutRepeats()
    {
        // At 0.5 s per frame the three songs last 2, 22 and 42 frames, 66 in all, so 100 frames
        // play each once and then stop without looping.
        Engine.frameTime = 0.5f;
        RaceAudioManager audio = Audio(false, false, 3);
        Assert.Equal(new string[] { "Song_0", "Song_1", "Song_2" }, Songs(audio, 100).ToArray());
        Assert.False(audio.backgroundMusicSource.isPlaying);
        // One source was added in Audio; two more are expected beyond it, and sending Start again
        // must not add any.
        Assert.Equal(2, audio.GetComponentsInChildren<AudioSource>(true).Length - 1);
        audio.gameObject.SendMessage("Start");
        Assert.Equal(2, audio.GetComponentsInChildren<AudioSource>(true).Length - 1);

        Engine.Reset(prefsPath);
        audio = Audio(false, true, 3);
        // With looping on, frame 40 falls inside the third song, which started at frame 25, so the
        // index is 2 and music still plays.
        Songs(audio, 40);
        Assert.Equal(3, audio.musicIndex + 1);
        Assert.True(audio.backgroundMusicSource.isPlaying);

        Engine.Reset(prefsPath);
        audio = Audio(true, true, 2);
        // Song_1 is swapped for a one-second clip so both songs last two frames and 40 frames hold
        // 20 songs.
        Resources.folder["Song_1"] = AudioClip.Create("Song_1", 10, 1, 10, false);
        // Each song lasts two frames; a song played twice in a row would show as one change.
        List<string> changes = Songs(audio, 40);
        Assert.True(changes.Count >= 19, string.Join(",", changes));
        // The random index is also kept in the persistent data.
        Assert.Equal(audio.musicIndex, data.randomIndex);

        Engine.Reset(prefsPath);
        audio = Audio(true, false, 1);
        // A stored random index of 1 with a single song still plays only Song_0 after Awake runs
        // again.
        data.randomIndex = 1;
        audio.gameObject.SendMessage("Awake");
        Assert.Equal(new string[] { "Song_0" }, Songs(audio, 4).ToArray());
    }

    [Fact]
    public void TheTitleHidesAfterFiveSecondsMusicOffStopsItAndVolumesFollowTheSliders()
    {
        Engine.frameTime = 0.5f;
        RaceAudioManager audio = Audio(false, false, 2);
        // After four frames, two seconds in, the second song is playing and the label reads "Song
        // 1".
        Engine.Run(4);
        Assert.Equal("Song 1", audio.backgroundMusicTitle.GetComponentInChildren<UILabel>().text);
        Engine.Run(10);
        Assert.False(audio.backgroundMusicTitle.activeSelf);
        // Music volume is the data's 0.5 times the manager's 0.8, giving 0.4.
        Assert.Equal(0.4f, audio.backgroundMusicSource.volume);

        UISlider slider = Make("Slider").AddComponent<UISlider>();
        EventDelegate.Add(slider.onChange, audio.OnSliderMusicVolumeChange);
        EventDelegate.Add(slider.onChange, audio.OnSliderSoundsVolumeChange);
        // The slider's 0.25 gives music 0.25 * 0.8 = 0.2 and a listener volume of 0.25; cancelling
        // puts back 0.4 and the data's 0.7.
        slider.value = 0.25f;
        Assert.Equal(0.2f, audio.backgroundMusicSource.volume);
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.False(audio.raceStartSource.ignoreListenerVolume);
        audio.OnCancelVolumeChange();
        Assert.Equal(0.4f, audio.backgroundMusicSource.volume);
        Assert.Equal(0.7f, AudioListener.volume);

        audio.backgroundMusicTitle.SetActive(true);
        // Switching in-game music off stops the source and hides the title even if it was shown
        // again.
        data.inGameMusic = false;
        Engine.Step();
        Assert.False(audio.backgroundMusicSource.isPlaying);
        Assert.False(audio.backgroundMusicTitle.activeSelf);
    }
}
