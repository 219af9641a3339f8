/*
 * Plays this scene's own music track, keeps the player's on/off choice in PlayerPrefs, and fades
 * the shared MusicPlayer out for as long as this object exists.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SkiGame
{
    [RequireComponent(typeof(AudioSource))]
    public class PastimeMusicPlayer : MonoBehaviour
    {
        [HideInInspector]
        public AudioSource musicSource;


        //Music Player Prefs
        public const string PASTIME_MUSIC_PLAYER_PLAYONAWAKE = "PASTIME_MUSIC_PLAYER_PLAYONAWAKE";

        void Awake()
        {
            musicSource = GetComponent<AudioSource>();
            // A missing preference defaults to 1, so music plays on first run; PauseMusic and
            // PlayMusic store 0 or 1 for the next load.
            if (PlayerPrefs.GetInt(PASTIME_MUSIC_PLAYER_PLAYONAWAKE, 1) == 1)
            {
                musicSource.Play();
            } else {
                musicSource.Stop();
            }

            MusicPlayer.FadeOutMusicPlayerVolume();
        }

        void OnDestroy()
        {
            // Pairs with the fade-out in Awake, so the shared music comes back when this object is
            // destroyed.
            MusicPlayer.FadeInMusicPlayerVolume();
        }

        public void PauseMusic()
        {
            musicSource.Pause();
            PlayerPrefs.SetInt(PASTIME_MUSIC_PLAYER_PLAYONAWAKE, 0);
        }

        public void PlayMusic()
        {
            musicSource.Play();
            PlayerPrefs.SetInt(PASTIME_MUSIC_PLAYER_PLAYONAWAKE, 1);
        }
    }
}
