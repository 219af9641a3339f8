using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Advent.Core;
using DG.Tweening;
using FTRuntime;

/// <summary>
/// Class to keep specific gifts hidden until they're unlocked at the proper date.
/// </summary>
public class HomebaseHideUntilDay : MonoBehaviour, IAdventEEClickToPlay, InteractiveObject
{
    // Day this gift should no longer show.
    public int hideUntilDay;

    //Flag that inverts the day check. When true this object will hide until it's that day.
    public bool showUntilDayReached = false;
    // bool that stores if gift is still wrapped
    public bool Wrapped = true;

    // The animated gift box.
    public GameObject GiftBox;

    public GameObject[] Inside;

    public GameObject[] SWFClip;

    public GameObject[] ToggleObjects;
    public int ToggleState;

    // Sparkle particle system, should play when the gift is opened or is crumbling.
    public ParticleSystem SparkleParticles;

    // AudioClip to play when the gift is opened or crumbling.
    public AudioClip shimmerSound;

    // Should the music fade when the shimmerSound is played?
    public bool fadeOutMusic;

    // Should the SFX be cancelable? If so, we need a key value to attach to the SFX.
    public bool cancelableSFX;
    public string key;

    // Modal to show player how they can unlock more days when they reach the end of the freemium period.
    public GameObject upsellModal;

    private Sequence OpenGift;

    public GameObject OverlayBlocker;

    public ScrollCameraTo ScrollScript;


    ///////// Inspector Region

    /// <summary>
    /// Data persistence manager used for storing and loading the states of interactive objects for the current user.
    /// </summary>
    [SerializeField]
    protected InteractiveObjectDataManager dataManager;


    // Start is called before the first frame update.
    /// <summary>
    /// Determines if this gift should be visible, based on the current DateModel calendar state and
    /// </summary>
    void Start()
    {
        // Built paused at startup and restarted on open. The box fades out over 1.5 s, then
        // GiftOpenEnd runs.
        OpenGift = DOTween.Sequence();
        if (GiftBox)
            OpenGift.Append(GiftBox.GetComponent<SpriteRenderer>().DOFade(0,1.5f).SetEase(Ease.Linear));

        OpenGift.OnComplete(GiftOpenEnd);
        OpenGift.Pause();
        
        bool showIt = true;
        // showUntilDayReached inverts visibility. With hideUntilDay 5: on day 3 a normal gift is
        // hidden and an inverted one is shown; from day 5 it is the reverse.
        if (showUntilDayReached)
        {
            showIt = false;
        }

        // Display logic
        if (DateModel.instance.CurrentCalendarDay >= hideUntilDay)
        {
            this.gameObject.SetActive(showIt);

            // Opened state is looked up by hideUntilDay, so that day number identifies the gift.
            Wrapped = !DateModel.instance.HasPresentBeenOpened(hideUntilDay);

            if (GiftBox)
            {
                GiftBox.SetActive(Wrapped);
            }

            foreach (GameObject thing in Inside)
            {
                thing.SetActive(!Wrapped);
                var sprite = thing.GetComponent<SpriteRenderer>();

                if (!Wrapped)
                {
                    if(sprite)
                    {
                        sprite.color = HelperAlpha.SetAlphaValue(sprite.color, 1);
                    }
                }
                else
                {
                    if(sprite)
                    {
                        //fade out the inside
                        OpenGift.Join(sprite.DOFade(0, 1).SetEase(Ease.Linear).From());
                    }
                }
            }

            // An already opened gift loses its colliders, so it cannot be clicked open again.
            if (!Wrapped)
            {
                if (GetComponent<BoxCollider2D>())
                {
                    GetComponent<BoxCollider2D>().enabled = false;
                }
                if (GetComponent<PolygonCollider2D>())
                {
                    GetComponent<PolygonCollider2D>().enabled = false;
                }
            }

            foreach (var swfClip in SWFClip)
            {
                // Crumble clips stay hidden until playSWF.
                swfClip.SetActive(false);

            }
        }
        else
        {
            // reverse
            this.gameObject.SetActive(!showIt);
        }
    }

    /// <summary>
    /// Performs the On Interact action on the GameObject.
    /// </summary>
    public void playEE()
    {
        // If the present is still wrapped and has an animation tween
        if (Wrapped)
        {
            // If the player wants to open this present and it is not allowed to be opened
            if (!AccessControl.FullCalendarExperienceUnlocked())
            {
                // If the player wants to open this present beyond the end of the freemiume period
                if (hideUntilDay > AccessControl.FinalFreemiumDay)
                {
                    // Spawn the Upsell Modal
                    Instantiate(upsellModal);
                    // End early (no presents today)
                    return;
                }
            }

            // Ignores clicks while the open sequence is still running.
            if (!OpenGift.IsPlaying())
            {
                if (ScrollScript)
                {
                    ScrollScript.ScrollCamera();
                }
                // With crumble clips, the clip plays and reveals the contents in detectRepeat.
                // Without clips, the box and contents show at once and any unwrap animators on the
                // contents play.
                if (SWFClip.Length > 0)
                {
                    GiftBox.SetActive(false);
                    playSWF();
                    OpenGift.Restart(true);
                }
                else
                {
                    //show the wrapped gameObject
                    GiftBox.SetActive(true);
                    foreach (var t in Inside)
                    {
                        t.SetActive(true);
                        var EE = t.GetComponent<EasterEggPlayAnimatorUnwrap>();
                        if (EE)
                        {
                            EE.playEE();
                        }
                    }
                    OpenGift.Restart(true);
                }

                // Play the sparkle animation.
                SparkleParticles.GetComponent<RevealSparkle>().playEE(GiftBox.GetComponent<SpriteRenderer>());

                // Play the Shimmer sound, possibly fading the music.
                playSound(shimmerSound, fadeOutMusic);

                // The Present opening animation has now been done.
                Wrapped = false;

                // If the Box Collider is on us, disable it.
                if (GetComponent<BoxCollider2D>())
                {
                    GetComponent<BoxCollider2D>().enabled = false;
                }
                // If the Polygon Collider is on us, disable it.
                if (GetComponent<PolygonCollider2D>())
                {
                    GetComponent<PolygonCollider2D>().enabled = false;
                }

                // The open is recorded by day, so the next Start shows this gift opened.
                DateModel.instance.openedPresent(hideUntilDay);

            }
        }
    }

    /// <summary>
    /// Hides the gift box and ends the sparkle effect.
    /// </summary>
    public void GiftOpenEnd()
    {
        GiftBox.SetActive(false);

        SparkleParticles.GetComponent<RevealSparkle>().EEdone();
    }

    /// <summary>
    /// Plays the given AudioClip, possibly fading music volume.
    /// </summary>
    /// <param name="audioClip">The AudioClip to play.</param>
    /// <param name="fadeMusic">A bool value, indicating whether the music should fade or not.</param>
    void playSound(AudioClip audioClip, bool fadeMusic)
    {
        // if we want to fade the music, do so.
        if (fadeMusic)
        {
            MusicPlayer.FadeOutMusicPlayerVolume(0.5f);
        }
        // If this is cancelable SFX, play it as such with the given key.
        if (cancelableSFX)
        {
            if (audioClip != null)
            {
                SFXPlayer.instance.PlaySFXInterruptable(audioClip, key);
            }
        }
        // Otherwise, just play the SFX once.
        else
        {
            if (audioClip != null)
            {
                SFXPlayer.instance.PlayOneShot(audioClip);
            }
        }
    }

    /// <summary>
    /// Begins the SWF animation for the gift, making it crumble away.
    /// </summary>
    public void playSWF()
    {
        if (OverlayBlocker)
        {
            OverlayBlocker.SetActive(true);
        }
        foreach (var swfClip in SWFClip)
        {
            swfClip.SetActive(true);
            var swfClipController = swfClip.GetComponent<SwfClipController>();
            // Start the SWF animation, unless it is already playing.
            if (!swfClipController.isPlaying)
            {
                swfClipController.Play(true);

                var audioSource = GetComponent<AudioSource>();
                if (audioSource != null)
                {
                    audioSource.Play();
                }
                // The handler fires when the clip rewinds, so the clip plays once before being
                // stopped.
                swfClipController.OnRewindPlayingEvent += detectRepeat;
            }
        }
    }

    /// <summary>
    /// Hides unopened gift and shows the new background objects. Also unlocks/reveals Additive Interactive objects
    /// </summary>
    /// <param name="e">The SWFController calling this function, passes by the OnRewindPlaying event.</param>
    private void detectRepeat(SwfClipController e)
    {
        // Stops the clip at its first rewind, so the crumble animation does not loop.
        e.Stop(true);

        // This enables the items shown after the gift has been opened and animated.
        // Inside items are not IAdventEEToggle interactives and are just enabled here.
        foreach (var t in Inside)
        {
            t.SetActive(true);
        }

        // ToggleObjects are the Additive Gatling type object to be revealed after the gift opening animation has completed
        foreach (var t in ToggleObjects)
        {
            if (t.GetComponent<IAdventEEToggle>() != null)
            {
                // Revealed toggles start in state 1. Each is saved under its GameObject name, so
                // names must be unique.
                t.GetComponent<IAdventEEToggle>().applyCurrentState(1);
                if (dataManager)
                {
                    dataManager.StateUpdate(t.name, 1);
                }
            }
        }

        // reference the container object of the AnimatedGift GameObjects and hide them from the scene.
        foreach (var t in SWFClip)
        {
            t.SetActive(false);
        }

        // fade music back in if the music was faded out
        if (fadeOutMusic)
        {
            // Restores music only when playSound faded it.
            MusicPlayer.FadeInMusicPlayerVolume(0.5f);
        }

        if (OverlayBlocker)
        {
            OverlayBlocker.SetActive(false);
        }
    }

}
