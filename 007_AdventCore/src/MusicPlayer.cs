using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Advent.Core
{
    /// <summary>
    /// Persistent background music player: plays musicClips one after another (loop repeats the
    /// track, shuffle picks a random one), and owns the music and SFX volume settings, kept in
    /// PlayerPrefs and applied to the audio mixer.
    /// </summary>
    public class MusicPlayer : MonoBehaviour
    {
        private const string MUSIC_LOOP_KEY = "musicLoop";
        private const string MUSIC_SHUFFLE_KEY = "musicShuffle";
        private const string MUSIC_VOLUME_KEY = "musicVolume";
        private const string SFX_VOLUME_KEY = "sfxVolume";

        // Exposed parameters of the mixer, in decibels.
        private const string MUSIC_VOLUME_PARAM = "MusicVolume";
        private const string SFX_VOLUME_PARAM = "SFXVolume";

        [SerializeField]
        private List<AudioClip> musicClips = new List<AudioClip>();

        [SerializeField]
        private AudioMixer audioMixer;

        public AudioSource musicSource;

        /// <summary>
        /// The music panel, opened from the hub UI.
        /// </summary>
        public GameObject musicPlayerUI;

        /// <summary>
        /// Clip names in track order; filled when the music is loaded.
        /// </summary>
        public List<string> musicClipNames = new List<string>();

        public int musicTrack;

        public bool loop;
        public bool shuffle;

        public event Action OnMusicLoaded;
        public event Action OnMusicTrackChanged;

        public SFXPlayer sfxPlayer => SFXPlayer.instance;

        private static MusicPlayer musicPlayer;

        /// <summary>
        /// The player in the scene, or null when there is none.
        /// </summary>
        public static MusicPlayer instance
        {
            get
            {
                if (musicPlayer == null)
                {
                    musicPlayer = FindFirstObjectByType<MusicPlayer>();
                }
                return musicPlayer;
            }
        }

        private bool musicLoaded = false;
        private bool pausedByUser = false;
        private Coroutine fadeCoroutine;

        void Awake()
        {
            // An extra copy destroys itself so the music keeps playing across scene loads.
            if (musicPlayer != null && musicPlayer != this)
            {
                Destroy(gameObject);
                return;
            }

            musicPlayer = this;
            DontDestroyOnLoad(gameObject);

            loop = PlayerPrefs.GetInt(MUSIC_LOOP_KEY, 0) == 1;
            shuffle = PlayerPrefs.GetInt(MUSIC_SHUFFLE_KEY, 0) == 1;
        }

        /// <summary>
        /// Loads one frame late so that the panel's Start has subscribed to OnMusicLoaded.
        /// </summary>
        IEnumerator Start()
        {
            ApplyVolume(MUSIC_VOLUME_PARAM, GetMusicVolumeNormalized());
            ApplyVolume(SFX_VOLUME_PARAM, GetSFXVolumeNormalized());

            yield return null;

            musicClipNames = new List<string>();
            foreach (AudioClip clip in musicClips)
            {
                musicClipNames.Add(clip.name);
            }
            musicLoaded = true;
            OnMusicLoaded?.Invoke();

            if (musicClips.Count > 0)
            {
                LoadAndPlay(shuffle ? UnityEngine.Random.Range(0, musicClips.Count) : 0);
            }
        }

        /// <summary>
        /// When a track ends by itself, the next one starts.
        /// </summary>
        void Update()
        {
            if (!musicLoaded || pausedByUser || musicSource.clip == null || musicSource.isPlaying)
            {
                return;
            }

            if (loop)
            {
                LoadAndPlay(musicTrack);
            }
            else
            {
                Next();
            }
        }

        public void LoadAndPlay(int track)
        {
            if (track < 0 || track >= musicClips.Count)
            {
                return;
            }

            musicTrack = track;
            pausedByUser = false;
            musicSource.clip = musicClips[track];
            musicSource.Play();

            OnMusicTrackChanged?.Invoke();
        }

        public void TogglePlay()
        {
            if (musicSource.isPlaying)
            {
                musicSource.Pause();
                pausedByUser = true;
            }
            else if (pausedByUser && musicSource.clip != null)
            {
                pausedByUser = false;
                musicSource.UnPause();
            }
            else
            {
                LoadAndPlay(musicTrack);
            }
        }

        /// <summary>
        /// The following track, wrapping round; with shuffle on, a random other track.
        /// </summary>
        public void Next()
        {
            if (musicClips.Count == 0)
            {
                return;
            }

            if (shuffle && musicClips.Count > 1)
            {
                // Draws from the other tracks only, so the same one never plays twice in a row.
                int track = UnityEngine.Random.Range(0, musicClips.Count - 1);
                LoadAndPlay(track >= musicTrack ? track + 1 : track);
            }
            else
            {
                LoadAndPlay((musicTrack + 1) % musicClips.Count);
            }
        }

        public void Previous()
        {
            if (musicClips.Count == 0)
            {
                return;
            }

            LoadAndPlay((musicTrack - 1 + musicClips.Count) % musicClips.Count);
        }

        // ********************************
        // Volume
        // ********************************
        public float GetMusicVolumeNormalized()
        {
            return PlayerPrefs.GetFloat(MUSIC_VOLUME_KEY, 1f);
        }

        public float GetSFXVolumeNormalized()
        {
            return PlayerPrefs.GetFloat(SFX_VOLUME_KEY, 1f);
        }

        public void SetMusicVolumeNormalized(float volume)
        {
            volume = Mathf.Clamp01(volume);
            PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, volume);
            ApplyVolume(MUSIC_VOLUME_PARAM, volume);
        }

        public void SetSFXVolumeNormalized(float volume)
        {
            volume = Mathf.Clamp01(volume);
            PlayerPrefs.SetFloat(SFX_VOLUME_KEY, volume);
            ApplyVolume(SFX_VOLUME_PARAM, volume);
        }

        /// <summary>
        /// The mixer works in decibels: 1 is 0 dB, 0 is -80 dB (silent).
        /// </summary>
        private void ApplyVolume(string mixerParameter, float volume)
        {
            if (audioMixer == null)
            {
                return;
            }

            audioMixer.SetFloat(mixerParameter, Mathf.Log10(Mathf.Max(volume, 0.0001f)) * 20f);
        }

        // ********************************
        // Fades, while another sound (a video, a game's own music) plays over the app music
        // ********************************
        public static void FadeOutMusicPlayerVolume(float duration = 1f)
        {
            FadeMusicSourceVolume(0f, duration);
        }

        public static void FadeInMusicPlayerVolume(float duration = 1f)
        {
            FadeMusicSourceVolume(1f, duration);
        }

        /// <summary>
        /// Fades the music source, not the volume setting. Without an active player there is
        /// nothing to fade, and an inactive one (it cannot run a coroutine) is set at once.
        /// </summary>
        private static void FadeMusicSourceVolume(float target, float duration)
        {
            MusicPlayer player = instance;
            if (player == null || player.musicSource == null)
            {
                return;
            }

            if (player.fadeCoroutine != null)
            {
                player.StopCoroutine(player.fadeCoroutine);
                player.fadeCoroutine = null;
            }

            if (!player.isActiveAndEnabled || duration <= 0f)
            {
                player.musicSource.volume = target;
                return;
            }

            player.fadeCoroutine = player.StartCoroutine(player.FadeVolume(target, duration));
        }

        /// <summary>
        /// Runs on unscaled time, so it also fades while a game is paused.
        /// </summary>
        private IEnumerator FadeVolume(float target, float duration)
        {
            float start = musicSource.volume;
            float elapsed = 0f;

            while (elapsed < duration)
            {
                elapsed += Time.unscaledDeltaTime;
                musicSource.volume = Mathf.Lerp(start, target, elapsed / duration);
                yield return null;
            }

            musicSource.volume = target;
            fadeCoroutine = null;
        }
    }
}
