/*
 * Plays sound effects and music through an AudioMixer. Initialize builds name lookups from the
 * serialized clip list and the audio config's clip entries, spreading the work over frames, then
 * applies the saved mute settings and sets initialized, which Play and Update wait for. Play takes
 * a pooled AudioSource on this GameObject, routes it to the music or effects group and starts it,
 * and Update returns finished sources to the pool. Separately, four serialized music sources run
 * together and are crossfaded with LeanTween so that the track matching the candidate's alignment,
 * or one random idle track, is audible.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections;
using System.Collections.Generic;


public class AudioManager : MonoBehaviourSingleton<AudioManager>
{
    /// <summary>
    /// -80 dB is the bottom of a Unity mixer's volume range and reads as silence; 0 dB leaves the
    /// group at full level.
    /// </summary>
    private const float VOLUME_MUTE = -80f;
    private const float VOLUME_UNMUTE = 0f;

    [SerializeField]
    private AudioMixer m_mixer;

    [SerializeField]
    private AudioMixerGroup m_bgmGroup;

    [SerializeField]
    private AudioMixerGroup m_sfxGroup;
    private AudioSource m_musicSource;

    [SerializeField]
    private AudioSource idleMusicSource1;

    [SerializeField]
    private AudioSource idleMusicSource2;

    [SerializeField]
    private AudioSource conservativeMusicSource;

    [SerializeField]
    private AudioSource liberalMusicSource;

    /// <summary>
    /// Real seconds Initialize may run before yielding to the next frame; 0.03 allows about 30 ms
    /// per frame.
    /// </summary>
    [SerializeField]
    private float m_yieldPeriod = 0.03f;

    [SerializeField]
    private List<AudioClip> m_audioClips = new List<AudioClip>();
    /// <summary>
    /// Keyed by config entry name, the name Play receives; a repeated name in the config makes
    /// Initialize throw on Add.
    /// </summary>
    private Dictionary<string, AudioClipConfig> m_audioClipConfigsByName = new Dictionary<string, AudioClipConfig>();
    /// <summary>
    /// Holds only entries whose clip resource was found, so a name can have a config but no clip.
    /// </summary>
    private Dictionary<string, AudioClip> m_audioClipsByName = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Clip asset name to clip, built from m_audioClips; a later duplicate name overwrites an
    /// earlier one.
    /// </summary>
    private Dictionary<string, AudioClip> m_audioClipResourceByName = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Each source this class adds sits in one of these two collections; queued ones are disabled
    /// components kept on this GameObject for reuse.
    /// </summary>
    private List<AudioSource> m_activeSources = new List<AudioSource>();
    private Queue<AudioSource> m_freeSources = new Queue<AudioSource>();

    public bool initialized { get; private set; }

    public IEnumerator Initialize()
    {
        AudioConfig config = ConfigManager.instance.GetConfig<AudioConfig>("config", "audio", false);
        if (config != null)
        {
            m_audioClipConfigsByName.Clear();
            m_audioClipResourceByName.Clear();

            float lastYieldTime = Time.realtimeSinceStartup;
            foreach (AudioClip audioClip in m_audioClips)
            {
                m_audioClipResourceByName[audioClip.name] = audioClip;

                float currentTime = Time.realtimeSinceStartup;
                // Example: with 0.03, a loop that has used 0.031 s of real time since the last
                // yield pauses until the next frame and restarts the clock.
                if (currentTime - lastYieldTime > m_yieldPeriod)
                {
                    lastYieldTime = currentTime;
                    yield return null;
                }
            }

            if (config.clips != null)
            {
                foreach (AudioClipConfig clipConfig in config.clips)
                {
                    m_audioClipConfigsByName.Add(clipConfig.name, clipConfig);
                    AudioClip clip = null;
                    // TryGetValue leaves clip null for an unknown resource name, so the entry
                    // keeps its config but gets no playable clip.
                    m_audioClipResourceByName.TryGetValue(clipConfig.clip, out clip);
                    if (clip == null)
                    {
                        Debug.LogWarning("Unable to load audio clip resource \"" + clipConfig.clip + "\".");
                    }
                    else
                    {
                        m_audioClipsByName.Add(clipConfig.name, clip);
                    }

                    float currentTime = Time.realtimeSinceStartup;
                    if (currentTime - lastYieldTime > m_yieldPeriod)
                    {
                        lastYieldTime = currentTime;
                        yield return null;
                    }
                }
            }
        }
        else
        {
            Debug.LogError("unable to load audio config.");
        }

        // Missing references are only logged, and initialization carries on.
        if (m_mixer == null)
        {
            Debug.LogError("Audio mixer is null.");
        }

        if (m_bgmGroup == null)
        {
            Debug.LogError("Music audio mixer group is null.");
        }

        if (m_sfxGroup == null)
        {
            Debug.LogError("Effects audio mixer group is null.");
        }

        // Applies the player's saved mute choices before anything plays.
        MuteBGM(MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteBGM);
        MuteSFX(MonoBehaviourSingleton<UserGameSettingsManager>.instance.muteSFX);

        // Set last, so clip lookups and Update stay inactive until every table above is filled.
        initialized = true;
        yield return null;
    }

    private AudioClipConfig GetAudioClipConfig(string clipName)
    {
        AudioClipConfig audioClipConfig = null;
        if (initialized)
        {
            m_audioClipConfigsByName.TryGetValue(clipName, out audioClipConfig);
        }
        else
        {
            Debug.LogWarning(this.GetType().Name + " is not initialized yet.");
        }

        return audioClipConfig;
    }

    private AudioClip GetAudioClip(string clipName)
    {
        AudioClip clip = null;
        if (initialized)
        {
            m_audioClipsByName.TryGetValue(clipName, out clip);
        }
        else
        {
            Debug.LogWarning(this.GetType().Name + " is not initialized yet.");
        }

        return clip;
    }

    // Update is called once per frame
    void Update()
    {
        if (!initialized)
        {
            return;
        }

        // Finished sources are gathered first because ReleaseSource removes from m_activeSources,
        // which cannot change while the foreach walks it. A paused source also reports not
        // playing, so it is released too; a looping one stays active until stopped.
        List<AudioSource> finishedSources = new List<AudioSource>();
        foreach (AudioSource source in m_activeSources)
        {
            if (!source.isPlaying)
            {
                finishedSources.Add(source);
            }
        }

        foreach (AudioSource source in finishedSources)
        {
            ReleaseSource(source);
        }
    }

    private AudioSource GetSource()
    {
        AudioSource newAudioSource = null;
        // The pool only grows: a new AudioSource component is added whenever no free one is
        // waiting, and released ones are reused rather than removed.
        if (m_freeSources.Count > 0)
        {
            newAudioSource = m_freeSources.Dequeue();
        }
        else
        {
            newAudioSource = gameObject.AddComponent<AudioSource>();
        }
        // Pooled sources were disabled on release, so they are re-enabled before use.
        newAudioSource.enabled = true;
        m_activeSources.Add(newAudioSource);
        return newAudioSource;
    }

    private void ReleaseSource(AudioSource source)
    {
        if (m_activeSources.Contains(source))
        {
            m_activeSources.Remove(source);
        }
        source.enabled = false;
        m_freeSources.Enqueue(source);
    }

    private AudioMixerGroup GetAudioMixerGroup(AudioType type)
    {
        if (type == AudioType.BGM)
        {
            return m_bgmGroup;
        }
        else if (type == AudioType.SFX)
        {
            return m_sfxGroup;
        }
        else
        {
            Debug.LogWarning(type + " is not a supported audio mixer group.");
        }
        // A null group sends the source's output past the mixer, so the mute settings do not reach
        // it.
        return null;
    }

    public void Play(string clipName, bool loop = false)
    {
        // Both the config and a resolved clip are required; a name with a config but no clip does
        // nothing here, its warning having been logged during Initialize.
        AudioClipConfig audioClipConfig = GetAudioClipConfig(clipName);
        if (audioClipConfig != null)
        {
            AudioClip clip = GetAudioClip(clipName);
            if (clip != null)
            {
                AudioSource newAudioSource = GetSource();
                
                newAudioSource.outputAudioMixerGroup = GetAudioMixerGroup(audioClipConfig.type);
                newAudioSource.clip = clip;
                // Volume comes from the config and not from the caller; muting is applied at the
                // mixer group instead.
                newAudioSource.volume = audioClipConfig.volume;
                newAudioSource.loop = loop;

                newAudioSource.Play();
            }
        }
        else
        {
            Debug.LogWarning(clipName + " is not a registered audio clip.");
        }
    }

    public void MuteBGM(bool mute)
    {
        float targetMixerValue = mute ? VOLUME_MUTE : VOLUME_UNMUTE;
        // The names must be exposed parameters of the mixer; SetFloat returns false and changes
        // nothing when a name is not exposed.
        m_mixer.SetFloat("MusicVolume", targetMixerValue);
    }

    public void MuteSFX(bool mute)
    {
        float targetMixerValue = mute ? VOLUME_MUTE : VOLUME_UNMUTE;
        m_mixer.SetFloat("EffectsVolume", targetMixerValue);
    }

    /// <summary>
    /// These crossfades leave the other tracks playing at zero volume rather than stopping them, so
    /// they are only heard once TurnOnExistingAudioSources has started all four.
    /// </summary>
    void PlayConservativeMusic()
    {
        FadeConservativeMusic(1f);
        FadeLiberalMusic(0f);
        FadeAllIdle(0f);
    }

    void PlayLiberalMusic()
    {
        FadeConservativeMusic(0f);
        FadeLiberalMusic(1f);
        FadeAllIdle(0f);
    }

    public void PlayIdleMusic()
    {
        FadeConservativeMusic(0f);
        FadeLiberalMusic(0f);
        // Random.Range with int arguments excludes the upper bound, so this yields 0 or 1 with
        // equal odds.
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            FadeIdleMusic1(1f);
            FadeIdleMusic2(0f);
        }
        else
        {
            FadeIdleMusic1(0f);
            FadeIdleMusic2(1f);
        }
    }

    /// <summary>
    /// Starts all four tracks together, so later calls only change their volumes.
    /// </summary>
    public void TurnOnExistingAudioSources()
    {
        if (conservativeMusicSource != null)
        {
            conservativeMusicSource.Play();
        }

        if (liberalMusicSource != null)
        {
            liberalMusicSource.Play();
        }

        if (idleMusicSource1 != null)
        {
            idleMusicSource1.Play();
        }

        if (idleMusicSource2 != null)
        {
            idleMusicSource2.Play();
        }
    }

    //plays music based on alignment
    public void PlayTapMusic()
    {
        
        // Any value other than the two strings, including null, falls through to idle music.
        string alignment = CandidateManager.instance.GetAlignment();
        switch (alignment)
        {
            case "conservative":
                MonoBehaviourSingleton<AudioManager>.instance.PlayConservativeMusic();
                break;
            case "liberal":
                MonoBehaviourSingleton<AudioManager>.instance.PlayLiberalMusic();
                break;
            default:
                MonoBehaviourSingleton<AudioManager>.instance.PlayIdleMusic();
                break;
        }
    }

    private void FadeAllIdle(float volume)
    {
        FadeIdleMusic1(volume);
        FadeIdleMusic2(volume);
    }

    private void FadeConservativeMusic(float volume)
    {
        if (conservativeMusicSource != null)
        {
            // Cancels every tween on this source's GameObject first so that an earlier fade cannot
            // keep writing the volume; sources sharing one GameObject would cancel each other's
            // fades.
            LeanTween.cancel(conservativeMusicSource.gameObject);
            // Fades from the current volume to the target over one second; for example, a source
            // at 0.4 told to reach 1 rises by 0.6 across that second.
            LeanTween.value(conservativeMusicSource.gameObject, (float val) => { conservativeMusicSource.volume = val; },
                            conservativeMusicSource.volume, volume, 1);
        }
    }

    private void FadeLiberalMusic(float volume)
    {
        if (liberalMusicSource != null)
        {
            LeanTween.cancel(liberalMusicSource.gameObject);
            LeanTween.value(liberalMusicSource.gameObject, (float val) => { liberalMusicSource.volume = val; },
                            liberalMusicSource.volume, volume, 1);
        }
    }

    private void FadeIdleMusic1(float volume)
    {
        if (idleMusicSource1 != null)
        {
            LeanTween.cancel(idleMusicSource1.gameObject);
            LeanTween.value(idleMusicSource1.gameObject, (float val) => { idleMusicSource1.volume = val; },
                            idleMusicSource1.volume, volume, 1);
        }
    }

    private void FadeIdleMusic2(float volume)
    {
        if (idleMusicSource2 != null)
        {
            LeanTween.cancel(idleMusicSource2.gameObject);
            LeanTween.value(idleMusicSource2.gameObject, (float val) => { idleMusicSource2.volume = val; },
                            idleMusicSource2.volume, volume, 1);
        }
    }
}
