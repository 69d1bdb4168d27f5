/*
 * Owns all FMOD audio: one persistent instance reads saved volume levels, binds the mix buses and
 * applies those levels, tracks the songs it has started and plays one-shot sound effects. Songs
 * sit in songsPlaying with index 0 treated as the current one; level and menu hooks decide from
 * the game state and checkpoint whether to keep, restart or replace it. Layer, ending and
 * environment values are written as FMOD parameters on that song, the environment ones as a brief
 * pulse that drops back to 0. Nearly every FMOD call is gated by allowFMODCalls, so with it off
 * the list stays empty and the methods do nothing.
 */
using UnityEngine;
using FMOD.Studio;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.Rendering;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;
    [InfoBox("When using unity recorder, the audio manager does not like FMOD running.")]
    public bool allowFMODCalls = true;

    [EventRef] public string IntroMusic;
    [EventRef] public string OutroMusic;
    [EventRef] public string CreditMusic;
    [EventRef] public string GoldMusic;
    [EventRef] public string UIArrowSound;
    [EventRef] public string UIClickSound;

    private FMOD.Studio.Bus SFX;
    private FMOD.Studio.Bus UI_SFX;
    private FMOD.Studio.Bus Music;
    private FMOD.Studio.Bus MusicTest;
    private FMOD.Studio.Bus Voices;
    private FMOD.Studio.Bus VoicesTest;
    /// <summary>
    /// Applied only to the master bus, once in Start; it is not saved to PlayerPrefs.
    /// </summary>
    [SerializeField, Range(0, 1)] private float masterVolume;

    /// <summary>
    /// Shared by the arrow and click sounds, so a click within 0.15 s of an arrow sound is dropped
    /// too.
    /// </summary>
    private float nextAllowableUISoundTime = 0;

    //Fmod param variables
    int envLayer = 0;
    /// <summary>
    /// The previous values let the random pickers avoid repeating either of the last two layers.
    /// </summary>
    int envLayerPrevious = 0;
    int envSimpleLayer = 0;
    int envSimpleLayerPrevious = 0;

    //Fmod Music
    private class Song
    {
        public EventInstance songEvent;
        public string songName;
        public bool completed;

        /// <summary>
        /// Releasing right after stop lets FMOD free the instance once any fade-out has finished;
        /// the isValid check skips songs whose event was never created.
        /// </summary>
        public void StopSong(bool fadeOut)
        {
            if(songEvent.isValid())
            {
                if(fadeOut)
                    songEvent.stop(STOP_MODE.ALLOWFADEOUT);
                else
                    songEvent.stop(STOP_MODE.IMMEDIATE);

                songEvent.release();
            }
        }
    }

    /// <summary>
    /// Index 0 is the oldest song started since the last StopCurrentSong, and every parameter
    /// setter addresses only that entry.
    /// </summary>
    private List<Song> songsPlaying;

    #region Volume

    [SerializeField, ReadOnly, ProgressBar(0f, 1f, 0.15f, 0.47f, 0.74f)]
    private float musicVolume;
    [SerializeField, ReadOnly, ProgressBar(0f, 1f, 0.15f, 0.47f, 0.74f)]
    private float soundFXVolume;
    [SerializeField, ReadOnly, ProgressBar(0f, 1f, 0.15f, 0.47f, 0.74f)]
    private float voicesVolume;
    public float MusicVolume
    {
        set
        {
            // Each setter saves to PlayerPrefs and the backing field even when FMOD calls are off,
            // so the value is still restored next Start.
            PlayerPrefs.SetFloat("Music", value);
            musicVolume = value;

            if(allowFMODCalls)
            {
                Music.setVolume(value);
                MusicTest.setVolume(value);
            }
        }
        get
        {
            return musicVolume;
        }
    }

    public float SoundFXVolume
    {
        set
        {
            PlayerPrefs.SetFloat("SoundFX", value);
            // Also stores the current voices level, so after this a Voices key always exists and
            // Start no longer falls back to the SoundFX value.
            PlayerPrefs.SetFloat("Voices", voicesVolume);
            soundFXVolume = value;

            if(allowFMODCalls)
            {
                SFX.setVolume(value);
                UI_SFX.setVolume(value);
            }
        }
        get
        {
            return soundFXVolume;
        }
    }

    public float VoicesVolume
    {
        set
        {
            PlayerPrefs.SetFloat("Voices", value);
            voicesVolume = value;

            if(allowFMODCalls)
            {
                Voices.setVolume(value);
                VoicesTest.setVolume(value);
            }
        }
        get
        {
            return voicesVolume;
        }
    }
    #endregion

    void Awake()
    {
        if(Instance == null)
        {
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
            Instance = this;
            // Created only on the first instance; duplicates destroy themselves and never use it.
            songsPlaying = new List<Song>();
            return;
        }
        else if(Instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        // Voices falls back to SoundFX only when SoundFX is saved and Voices is not: with SoundFX
        // 0.4 and no Voices key, voices starts at 0.4; with neither key both start at 1.
        if(PlayerPrefs.HasKey("SoundFX"))
        {
            if(PlayerPrefs.HasKey("Voices"))
            {
                voicesVolume = PlayerPrefs.GetFloat("Voices", 1f);
            }
            else
            {
                voicesVolume = PlayerPrefs.GetFloat("SoundFX", 1f);
            }
        }
        else
        {
            voicesVolume = PlayerPrefs.GetFloat("Voices", 1f);
        }

        soundFXVolume = PlayerPrefs.GetFloat("SoundFX", 1f);
        musicVolume = PlayerPrefs.GetFloat("Music", 1f);

        if(allowFMODCalls)
        {
            // Buses must be fetched here before the volume setters or PauseInGameAudio can act on
            // them.
            RuntimeManager.GetBus("bus:/Master").setVolume(masterVolume);

            SFX = RuntimeManager.GetBus("bus:/Master/SFX");
            SFX.setVolume(soundFXVolume);
            UI_SFX = RuntimeManager.GetBus("bus:/Master/UI-SFX");

            UI_SFX.setVolume(soundFXVolume);

            Music = RuntimeManager.GetBus("bus:/Master/Music");
            Music.setVolume(musicVolume);
            MusicTest = RuntimeManager.GetBus("bus:/Master/MusicTest");
            MusicTest.setVolume(musicVolume);

            Voices = RuntimeManager.GetBus("bus:/Master/Voices-SFX");
            Voices.setVolume(voicesVolume);
            VoicesTest = RuntimeManager.GetBus("bus:/Master/VoicesTest-SFX");
            VoicesTest.setVolume(voicesVolume);

            envSimpleLayer = 0;
            envLayer = 0;

            envLayerPrevious = 0;
            envSimpleLayerPrevious = 0;
        }
    }

    public void LevelStartActions()
    {
        if(LevelManager.Instance != null)
        {
            //If in the last three checkpoints send a 1 to the music exciter param
            float songLayer = 0;

            // Example: with 10 checkpoints the layer is 1 only for CheckpointIndex 8 and above.
            if(CheckpointManager.Instance.CurrentCheckpoint.CheckpointIndex > (CheckpointManager.Instance.checkpoints.Length - 3))
                songLayer = 1;

            float songSolve = 0;
            if(CheckpointManager.Instance.CurrentCheckpoint.checkpointMode == Checkpoint.CheckpointModes.HardMode)
                songSolve = 1;


            // Nothing playing: start the level song with no further checks.
            if(songsPlaying.Count == 0)
            {
                Instance.StartSong(LevelManager.Instance.CurrentLevel.music, songLayer, songSolve);
                return;
            }

            //If song is new level song then start it
            if(LevelManager.Instance.CurrentLevel.music != songsPlaying[0].songName)
            {
                StopCurrentSong(true);

                Instance.StartSong(LevelManager.Instance.CurrentLevel.music, songLayer, songSolve);
                return;
            }
            //Or if the song has already reached the completed cue start it back from the beginning
            else if(songsPlaying[0].completed)
            {
                StopCurrentSong(true);

                Instance.StartSong(LevelManager.Instance.CurrentLevel.music, songLayer, songSolve);
                return;
            }

            float currentSongSolve;
            float finalSongSolve;
            // Only the current values are used; the final values from FMOD are ignored.
            songsPlaying[0].songEvent.getParameterByName("Solve", out currentSongSolve, out finalSongSolve);

            float finalEnd;
            float currentEnd;
            songsPlaying[0].songEvent.getParameterByName("Ending", out currentEnd, out finalEnd);

            // The song restarts only when the wanted solve value matches neither the current Solve
            // nor the current Ending parameter: wanting 1 with Solve 0 and Ending 1 keeps the song
            // playing.
            if(songSolve != currentSongSolve && songSolve != currentEnd)
            {
                StopCurrentSong(true);

                Instance.StartSong(LevelManager.Instance.CurrentLevel.music, songLayer, songSolve);
            }
        }
    }

    public void LevelButtonPressed(int world, int level)
    {
        if(allowFMODCalls)
        {
            if(songsPlaying.Count > 0)
            {
                // World and level arrive 1-based and are turned into list indexes; this only stops
                // a song that differs, and starting the new one is left to StartSong callers such
                // as LevelStartActions.
                if(LevelManager.Instance.WorldList[world - 1].LevelList[level - 1].music != songsPlaying[0].songName)
                {
                    StopCurrentSong(true);
                }
            }
        }
    }

    public void NonLevelActions()
    {
        if(LevelManager.Instance != null)
        {
            // Acts only when no song is playing, so an existing song carries through menu and
            // story states; states not listed start nothing.
            if(songsPlaying.Count == 0)
            {
                switch(GameManager.Instance.GameState)
                {
                    case GameManager.GameStates.MainMenu:
                        // The main menu plays the song of LevelManager's UnlockedLevel.
                        Instance.StartSong(LevelManager.Instance.UnlockedLevel.music, 0, 0);
                        break;

                    case GameManager.GameStates.Intro:
                        Instance.StartSong(IntroMusic, 0 , 0);
                        break;

                    case GameManager.GameStates.Outro:
                        Instance.StartSong(OutroMusic, 0, 0);
                        break;

                    case GameManager.GameStates.Credits:
                        Instance.StartSong(CreditMusic, 0, 0);
                        break;

                    case GameManager.GameStates.Gold:
                        Instance.StartSong(GoldMusic, 0, 0);
                        break;
                }
            }
        }
    }

    public void StartSong(string _name, float _layer, float _solve)
    {
        if(allowFMODCalls)
        {
            var newSong = new Song();
            newSong.songEvent = RuntimeManager.CreateInstance(_name);
            newSong.songName = _name;

            // Added to the list before start, so a song is tracked even if the start call fails.
            songsPlaying.Add(newSong);

            newSong.songEvent.setParameterByName("Layer", _layer);
            newSong.songEvent.setParameterByName("Solve", _solve);
            newSong.songEvent.start();
        }
    }

    public void StopCurrentSong(bool fadeOut)
    {
        if(allowFMODCalls)
        {
            for(int i = 0; i < songsPlaying.Count; i++)
            {
                songsPlaying[i].StopSong(fadeOut);
            }

            // Replacing the list drops every tracked song, so nothing refers to the released
            // instances afterwards.
            songsPlaying = new List<Song>();
        }
    }

    public void MarkSongComplete()
    {
        // Flags every tracked song, which makes the next LevelStartActions restart the level song
        // from the top.
        for(int i = 0; i < songsPlaying.Count; i++)
        {
            songsPlaying[i].completed = true;
        }
    }

    public void PlayUIArrowSound()
    {
        // Unscaled time keeps the throttle working while Time.timeScale is 0, such as in a pause
        // menu.
        float currentTime = Time.unscaledTime;

        if(currentTime > nextAllowableUISoundTime)
        {
            nextAllowableUISoundTime = currentTime + 0.15f;
            Instance.PlaySoundEffect(UIArrowSound);
        }
    }

    public void PlayUIClickSound()
    {
        float currentTime = Time.unscaledTime;

        if(currentTime > nextAllowableUISoundTime)
        {
            nextAllowableUISoundTime = currentTime + 0.15f;
            Instance.PlaySoundEffect(UIClickSound);
        }
    }

    public void PlaySoundEffect(string name)
    {
        if(allowFMODCalls)
        {
            // One-shot pattern: start then release, so FMOD frees the instance when it finishes
            // and no handle is kept; this overload places the sound at the manager's own position.
            EventInstance sound = RuntimeManager.CreateInstance(name);
            sound.set3DAttributes(RuntimeUtils.To3DAttributes(transform.position));
            sound.start();
            sound.release();
        }
    }

    public bool PauseInGameAudio
    {
        set
        {
            if(allowFMODCalls)
            {
                // The Music, SFX and Voices buses are paused with the value, while the two test
                // buses are never paused; only their volumes change, depending on pause and on
                // whether the game state is InGame.
                if(value)
                {
                    MusicTest.setVolume(musicVolume);
                    VoicesTest.setVolume(musicVolume);
                }
                else if(GameManager.Instance.GameState == GameManager.GameStates.InGame)
                {
                    MusicTest.setVolume(0);
                    VoicesTest.setVolume(voicesVolume);
                }
                else
                {
                    MusicTest.setVolume(0);
                    VoicesTest.setVolume(0);
                }

                Music.setPaused(value);
                SFX.setPaused(value);
                Voices.setPaused(value);
            }
        }
    }

    public void PlaySoundEffect(string name, Vector3 worldPosition)
    {
        if(allowFMODCalls)
        {
            EventInstance sound = RuntimeManager.CreateInstance(name);
            sound.set3DAttributes(RuntimeUtils.To3DAttributes(worldPosition));
            sound.start();
            sound.release();
        }
    }

    public void PlaySoundEffect(string name, string parameter, float parameterValue)
    {
        if(allowFMODCalls)
        {
            EventInstance sound = RuntimeManager.CreateInstance(name);
            sound.set3DAttributes(RuntimeUtils.To3DAttributes(transform.position));
            sound.setParameterByName(parameter, parameterValue);
            sound.start();
            sound.release();
        }
    }

    public int MusicLayer
    {
        set
        {
            if(allowFMODCalls)
            {
                // Clamped to 0 or 1, so setting 5 writes Layer 1 and -2 writes 0, on the current
                // song only.
                if(value < 0)
                {
                    value = 0;
                }
                else if(value > 1)
                {
                    value = 1;
                }

                if(songsPlaying.Count > 0)
                {
                    songsPlaying[0].songEvent.setParameterByName("Layer", value);
                }
            }
        }
    }


    public void RandomEnvLayer(int RandomStart, int RandomEnd)
    {
        // Unity's integer Random.Range excludes the upper bound, so (0, 4) yields 0 to 3.
        int randomLayer = Random.Range(RandomStart, RandomEnd);

        // With more than two choices both the current and the previous layer are avoided: for (0,
        // 4) with current 1 and previous 2 the result is 0 or 3. With exactly two only the current
        // is avoided, and with one or none the first draw is kept.
        if((RandomEnd - RandomStart) > 2)
        {
            while(randomLayer == envLayer || randomLayer == envLayerPrevious)
            {
                randomLayer = Random.Range(RandomStart, RandomEnd);
            }
        }
        else if((RandomEnd - RandomStart) > 1)
        {
            while(randomLayer == envLayer)
            {
                randomLayer = Random.Range(RandomStart, RandomEnd);
            }
        }

        EnvLayer = randomLayer;
    }

    public int EnvLayer
    {
        set
        {
            if(allowFMODCalls)
            {
                if(value < 0)
                {
                    value = 0;
                }

                // Previous is shifted before the new value is stored, giving the random pickers
                // the last two layers.
                envLayerPrevious = envLayer;
                envLayer = value;

                // Sent as a 0.05 s pulse through SetParamAndReset rather than left set.
                StartCoroutine(SetParamAndReset("Env", value));
            }
        }
    }

    public void RandomEnvSimpleLayer(int RandomStart, int RandomEnd)
    {
        // Same picking rule as RandomEnvLayer, against the EnvSimpleLayer history.
        int randomLayer = Random.Range(RandomStart, RandomEnd);

        if((RandomEnd - RandomStart) > 2)
        {
            while(randomLayer == envSimpleLayer || randomLayer == envSimpleLayerPrevious)
            {
                randomLayer = Random.Range(RandomStart, RandomEnd);
            }
        }
        else if((RandomEnd - RandomStart) > 1)
        {
            while(randomLayer == envSimpleLayer)
            {
                randomLayer = Random.Range(RandomStart, RandomEnd);
            }
        }

        EnvSimpleLayer = randomLayer;
    }

    public int EnvSimpleLayer
    {
        set
        {
            if(allowFMODCalls)
            {
                if(value < 0)
                {
                    value = 0;
                }

                envSimpleLayerPrevious = envSimpleLayer;
                envSimpleLayer = value;

                // Pulses the Env_Rotate parameter in the same way.
                StartCoroutine(SetParamAndReset("Env_Rotate", value));
            }
        }
    }

    public int EndingLayer
    {
        set
        {
            if(allowFMODCalls)
            {
                if(songsPlaying.Count > 0)
                {
                    // Not clamped, unlike MusicLayer; LevelStartActions later reads this Ending
                    // value when deciding whether to restart.
                    songsPlaying[0].songEvent.setParameterByName("Ending", value);
                }
            }
        }
    }

    /// <summary>
    /// If no song is playing the pulse is dropped. The reset goes to whichever song is at index 0
    /// after the wait, if one still plays.
    /// </summary>
    IEnumerator SetParamAndReset(string param, int value)
    {
        if(songsPlaying.Count > 0)
        {
            songsPlaying[0].songEvent.setParameterByName(param, value);
            // Between the set and the reset StopCurrentSong may have replaced the list, which the
            // second count check covers.
            yield return new WaitForSeconds(0.05f);
            if(songsPlaying.Count > 0)
                songsPlaying[0].songEvent.setParameterByName(param, 0);
        }
    }
}
