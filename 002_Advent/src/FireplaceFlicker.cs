using Advent.Core;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Controller for Evermore Homebase Fireplace Flame effect
/// 
/// Handles tweening effects and states for the flames of the Fireplace.
/// </summary>
public class FireplaceFlicker : MonoBehaviour, IAdventEEToggle, InteractiveObject
{
    // Flicker duration for each tween.
    public float durationOne = 2f;
    public float durationTwo = 2f;
    public float durationThree = 2f;
    public float durationFour = 2f;


    // for alpha tween
    private float fadeFactor = 1;

    // for flicker light
    private float flameFactorOne = .15f;
    private float flameFactorTwo = .15f;
    private float flameFactorThree = .15f;
    private float flameFactorFour = .15f;

    // The flames of the fireplace.
    public SpriteRenderer flames;

    // The light glow for the fireplace
    public SpriteRenderer glow;
    // The highlights on the ground.
    public SpriteRenderer highlights;

    // The embers particle system.
    public ParticleSystem embers;

    // Set if the fire is lit or not
    public bool isActive = false;

    // Set if the fire is currently animating or not
    private bool isAnimating = false;

    public Ease EaseOne;
    public Ease EaseTwo;
    public Ease EaseThree;
    public Ease EaseFour;

    /// <summary>
    /// The sound the fire will play on lit ignition.
    /// </summary>
    public AudioClip turnOn;
    /// <summary>
    /// The sound the fire will play on putting out the fire.
    /// </summary>
    public AudioClip turnOff;

    private Color tempColor;

    private float sineFrequency;

    // Use this for initialization
    private void Awake()
    {
        // Four independent yoyo tweens run forever at their own durations and eases. Their sum
        // gives an irregular flicker.
        DOTween.Init();

        // flame color, alpha tween
        DOTween.To(() => flameFactorOne, x => flameFactorOne = x, .25f, durationOne).SetLoops(-1, LoopType.Yoyo).SetEase(EaseOne);
        DOTween.To(() => flameFactorTwo, x => flameFactorTwo = x, .25f, durationTwo).SetLoops(-1, LoopType.Yoyo).SetEase(EaseTwo);
        DOTween.To(() => flameFactorThree, x => flameFactorThree = x, .25f, durationThree).SetLoops(-1, LoopType.Yoyo).SetEase(EaseThree);
        // Only this fourth tween has OnUpdate, so the glow is recomputed at its update rate using
        // whatever values the other three hold.
        DOTween.To(() => flameFactorFour, x => flameFactorFour = x, .25f, durationFour).OnUpdate(flameUpdate).SetLoops(-1, LoopType.Yoyo).SetEase(EaseFour);
    }

    private void Update()
    {

    }

    /// <summary>
    /// Performs the On Interact action on this object. It is the implementation of the IAdventEEToggle interface.
    /// </summary>
    /// <returns>Returns 1 for on, or 0 for off.</returns>
    public int playEE()
    {
        // go from lit to unlit, or vice versa
        if (!isAnimating)
        {
            if (!isActive)
            {
                showEE();
                return 1;
            }
            else
            {
                hideEE();
                return 0;
            }
        }
        else if (isActive && isAnimating)
        {
            // While a transition is running, clicks are ignored and the current state is reported,
            // 1 while lighting and 0 while going out.
            return 1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Performs the Lit action on this object.
    /// </summary>
    private void showEE()
    {
        // The flame sprite fades over 1 s. fadeFactor is tweened alongside it so the glow follows,
        // and its completion clears isAnimating.
        flames.DOFade(1, 1f);

        DOTween.To(() => fadeFactor, x => fadeFactor = x, 1f, 1).OnComplete(fireDoneAnimating);

        isActive = true;
        isAnimating = true;
        playSound(turnOn);

        //turn on embers ps
        if (embers)
        {
            // Emission of 20 particles per second while lit. It is set to 0 when the fire goes
            // out.
            embers.emissionRate = 20;
        }
    }

    private void playSound(AudioClip audioClip)
    {
        if (audioClip != null)
        {
            SFXPlayer.instance.PlaySFXInterruptable(audioClip, null);
        }
    }

    /// <summary>
    /// Performs the Snuff action on this object.
    /// </summary>
    private void hideEE()
    {
        flames.DOFade(0, 1f);

        DOTween.To(() => fadeFactor, x => fadeFactor = x, 0f, 1).OnComplete(fireDoneAnimating);

        isActive = false;
        isAnimating = true;
        playSound(turnOff);

        //turn off embers ps
        if (embers)
        {
            embers.emissionRate = 0;
        }
    }

    private void fireDoneAnimating()
    {
        isAnimating = false;
    }

    /// <summary>
    /// The flame effect to change the flames tween.
    /// </summary>
    public void flameUpdate()
    {
        tempColor = new Color(1, 1, 1, 1);
        // Each factor swings between 0.15 and 0.25, so the sum runs 0.6–1.0, scaled by fadeFactor.
        // For example, all four at 0.2 with the fire lit gives alpha 0.8, and 0 when unlit.
        tempColor.a = (flameFactorOne + flameFactorTwo + flameFactorThree + flameFactorFour) * fadeFactor;
        
        glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, tempColor.a);
        highlights.color = new Color(highlights.color.r, highlights.color.g, highlights.color.b, tempColor.a);
    }

    /// <summary>
    /// Begin Lit or Unlit action based on the apply int. It is the implementation of the IAdventEEToggle interface.
    /// </summary>
    /// <param name="apply">An int representing the type of animation to be applied, on or off.</param>
    public void applyCurrentState(int apply)
    {
        // Applies a state instantly, with no tween or sound. 0 means unlit; any other value means
        // lit. The glow follows on the next flameUpdate through fadeFactor.
        if (apply == 0)
        {
            fadeFactor = 0;
            flames.color = new Color(1, 1, 1, 0);
            
            if (embers)
            {
                embers.emissionRate = 0;
            }
            isActive = false;
        }
        else
        {
            fadeFactor = 1;
            flames.color = new Color(1, 1, 1, 1);

            if (embers)
            {
                embers.emissionRate = 20;
            }
            isActive = true;
        }
    }

    void OnDestroy()
    {
        // Kills every running DOTween tween, not only this object's.
        DOTween.KillAll(false);
    }
}
