/*
 * Toggle button for the pastime music: it finds the player once in Start, and each click pauses or
 * plays the music and swaps the icon to match the audio source's playing state.
 */
using Advent.Core;
using UnityEngine;
using UnityEngine.UI;

namespace SkiGame
{
    public class PastimeMusicButton : MonoBehaviour
    {
        PastimeMusicPlayer musicPlayer;
        public Image musicButtonIcon;
        public Sprite musicOnSprite;
        public Sprite musicOffSprite;

        void Start()
        {
            musicPlayer = FindObjectOfType<PastimeMusicPlayer>();

            // The initial icon mirrors what PastimeMusicPlayer.Awake chose from the saved
            // preference.
            if(musicPlayer.musicSource.isPlaying)
            {
                musicButtonIcon.sprite = musicOnSprite;
            } else {
                musicButtonIcon.sprite = musicOffSprite;
            }
        }

        public void onClick()
        {
            if(musicPlayer.musicSource.isPlaying)
            {
                musicPlayer.PauseMusic();
                musicButtonIcon.sprite = musicOffSprite;
            } else {
                musicPlayer.PlayMusic();
                musicButtonIcon.sprite = musicOnSprite;
            }
        }
    }
}
