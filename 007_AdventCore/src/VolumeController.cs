/*
 * Binds the music and SFX sliders to the volume of MusicPlayer.instance and swaps each slider's
 * icon among off, half and full sprites as its value changes. Muting works by setting a slider to
 * 0 or 1, which goes through the slider's own change listener to reach the player.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Advent.Core
{
    public class VolumeController : MonoBehaviour
    {
        [Header("Music Volume Slider")]
        [SerializeField]
        private Slider musicSlider;

        [SerializeField]
        private Image musicVolumeIconImage;

        [Header("SFX Volume Slider")]
        [SerializeField]
        private Slider sfxSlider;
        [SerializeField]
        private Image sfxVolumeIconImage;


        [Header("Volume Slider Icon Images")]
        /// the sprite for the off-level of volume
        [SerializeField]
        private Sprite volumeOffSprite;
        /// the sprite for the medium-level of volume
        [SerializeField]
        private Sprite volumeHalfSprite;
        /// the sprite for the full-level of volume
        [SerializeField]
        private Sprite volumeFullSprite;

        private MusicPlayer musicPlayer;

        private void Start()
        {            
            musicPlayer = MusicPlayer.instance;

            // Slider values are set before the listeners are added, so loading the saved volumes
            // doesn't write them straight back to the player.
            musicSlider.value = musicPlayer.GetMusicVolumeNormalized();
            sfxSlider.value = musicPlayer.GetSFXVolumeNormalized();

            musicSlider.onValueChanged.AddListener(onMusicVolumeChange);
            sfxSlider.onValueChanged.AddListener(onSFXVolumeChange);
       
            updateMusicSliderIcon();
            updateSFXSliderIcon();
        }

        public void onMusicVolumeChange(float linearVolume)
        {
            musicPlayer.SetMusicVolumeNormalized(linearVolume);
            updateMusicSliderIcon();
        }

        public void onSFXVolumeChange(float linearVolume)
        {
            musicPlayer.SetSFXVolumeNormalized(linearVolume);
            updateSFXSliderIcon();
        }

        //mute audio when slider icon clicked
        public void onMusicSliderIconClicked()
        {
            // Icon clicks only mute, passing true, and never restore volume.
            toggleMusic(true);
        }

        public void onSFXSliderIconClicked()
        {
            toggleSFX(true);
        }

        public void toggleAllAudio(bool mute)
        {
            toggleMusic(mute);
            toggleSFX(mute);
        }

        public void toggleMusic(bool mute)
        {
            float newVolume = mute ? 0 : 1;
            // Setting the value fires the slider's onValueChanged listener when it changes, which
            // updates the player's volume.
            musicSlider.value = newVolume;
            // Also refreshes the icon when the value was already 0 or 1 and no listener fired.
            updateMusicSliderIcon();
        }

        public void toggleSFX(bool mute)
        {
            float newVolume = mute ? 0 : 1;
            sfxSlider.value = newVolume;
            updateSFXSliderIcon();
        }

        private void updateMusicSliderIcon()
        {
            updateVolumeSliderIcon(musicSlider, musicVolumeIconImage);
        }

        private void updateSFXSliderIcon()
        {
            updateVolumeSliderIcon(sfxSlider, sfxVolumeIconImage);
   
        }

        private void updateVolumeSliderIcon(Slider volumeSlider, Image volumeSliderIcon)
        {
            // Missing slider or icon references are skipped, so a controller can drive just one of
            // the two sliders.
            if (volumeSliderIcon == null || volumeSlider == null)
            {
                return;
            }
            // Values at or below 0.0001 count as silent; for example, 0.3 gets the half sprite and
            // 0.75 the full sprite.
            if (volumeSlider.value <= 0.0001)
            {
                // low volume
               
                    volumeSliderIcon.sprite = volumeOffSprite;
                
            }
            else if (volumeSlider.value <= 0.5f)
            {
                // medium volume
                
                volumeSliderIcon.sprite = volumeHalfSprite;
            }
            else
            {
                // high volume
                
                volumeSliderIcon.sprite = volumeFullSprite;
            }
        }

    }
}
