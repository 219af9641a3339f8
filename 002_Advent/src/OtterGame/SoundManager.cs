/*
 * Maps otter game events, such as launches, falling into or leaving water, pickups and impacts, to
 * serialized clips and plays them through the shared SFXPlayer. Each named Play method goes
 * through PlaySFXInterruptable, which skips unassigned clips; PlaySFX plays a plain one-shot
 * instead. Instance is assigned only in Start, so it is null for any caller that runs before this
 * component starts, and a later SoundManager replaces it.
 */
using UnityEngine;

namespace OtterGame
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance;

        /// <summary>
        /// The Header attributes only group the serialized clips in the Unity inspector.
        /// </summary>
        [Header("Otter Player SFX")]
        [SerializeField] private AudioClip launch;
        [SerializeField] private AudioClip launchFast;
        [SerializeField] private AudioClip waterInSplash;
        [SerializeField] private AudioClip waterOutSplash;

        [Header("Collectible SFX")]
        [SerializeField] private AudioClip collectFish;
        [SerializeField] private AudioClip collectPresent;
        [SerializeField] private AudioClip collectSanaHat;
        [SerializeField] private AudioClip collectSnowflake;

        [Header("Impact SFX")]
        [SerializeField] private AudioClip hitBranch;
        [SerializeField] private AudioClip hitIce1;
        [SerializeField] private AudioClip hitIce2;
        [SerializeField] private AudioClip hitRock1;
        [SerializeField] private AudioClip hitRock2;
        [SerializeField] private AudioClip hitSlush;
        [SerializeField] private AudioClip hitWall;

        private void Start()
        {
            Instance = this;
        }

        // ---------------- SFX ----------------

        public void PlayLaunch()
        {
            PlaySFXInterruptable(launch);
        }

        public void PlayLaunchFast()
        {
            PlaySFXInterruptable(launchFast);
        }

        public void PlayCollectFish()
        {
            PlaySFXInterruptable(collectFish);
        }

        public void PlayCollectPresent()
        {
            PlaySFXInterruptable(collectPresent);
        }

        public void PlayCollectSantaHat()
        {
            PlaySFXInterruptable(collectSanaHat);
        }

        public void PlayCollectSnowflake()
        {
            PlaySFXInterruptable(collectSnowflake);
        }

        public void PlayFallInHole()
        {
            PlaySFXInterruptable(waterInSplash);
        }

        public void PlayGetOutOfHole()
        {
            PlaySFXInterruptable(waterOutSplash);
        }

        public void PlayHitWall()
        {
            PlaySFXInterruptable(hitWall);
        }

        /// <summary>
        /// Only the first rock clip is played here, and PlayHitIce likewise uses only the first ice
        /// clip.
        /// </summary>
        public void PlayHitRock()
        {
            PlaySFXInterruptable(hitRock1);
        }

        public void PlayHitIce()
        {
            PlaySFXInterruptable(hitIce1);
        }

        public void PlayHitSlush()
        {
            PlaySFXInterruptable(hitSlush);
        }

        public void PlayHitBranch()
        {
            PlaySFXInterruptable(hitBranch);
        }

        /// <summary>
        /// None of the named methods here call this one-shot path. Null clips are ignored.
        /// </summary>
        public void PlaySFX(AudioClip clip)
        {
            if (clip != null)
            {
                Advent.Core.SFXPlayer.instance.PlayOneShot(clip);
            }
        }

        /// <summary>
        /// The same clip is passed for both of SFXPlayer's clip parameters. A null clip is skipped
        /// before SFXPlayer is reached.
        /// </summary>
        public void PlaySFXInterruptable(AudioClip clip)
        {
            if(clip != null)
            {
                Advent.Core.SFXPlayer.instance.PlaySFXInterruptable(clip, clip);
            }
        }
    }
}
