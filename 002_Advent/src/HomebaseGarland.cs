using Advent.Core;
using UnityEngine;

/// <summary>
/// Drives the Christmas Garland Easter Egg in the Evermore Homebase.
/// </summary>
public class HomebaseGarland : MonoBehaviour, IAdventEEToggle, InteractiveObject
{
    /// <summary>
    /// The possible states of the Garland.
    /// </summary>
    public enum GarlandStates
    {
        /// <summary>
        /// The order matters: playEE steps with ++ and wraps past Twinkle back to Off.
        /// </summary>
        Off,
        On,
        Twinkle
    };

    /// <summary>
    /// The current state of the Garland.
    /// </summary>
    public GarlandStates myState;

    /// <summary>
    /// Garland Knob in the off or on state.
    /// </summary>
    public GameObject garlandStatic; // Garland 1

    /// <summary>
    /// Garland Knob in the twinkling state.
    /// </summary>
    public GameObject garlandTwinkle; // Garland 2

    public AudioClip _audioClip;

    /// <summary>
    /// Performs the On Interact action on this object. It is the implementation of the IAdventEEToggle interface.
    /// </summary>
    /// <returns>Returns the new state: 0 for off, 1 for on, or 2 for twinkling.</returns>
    public int playEE()
    {
        // Go to the next state.
        myState++;

        // If we move past twinkle, we want to go back to off.
        if (myState > GarlandStates.Twinkle)
        {
            myState = GarlandStates.Off;
        }
        // Applying through the same path used for restoring saved state keeps the visuals
        // consistent. The returned int is the new state.
        applyCurrentState((int)myState);
        //Play sound if available here...
        if (_audioClip)
        {
            MusicPlayer.instance.sfxPlayer.PlayOneShot(_audioClip);
        }
        return (int)myState;
    }

    /// <summary>
    /// Begin Garland State action based on the apply int. It is the implementation of the IAdventEEToggle interface.
    /// </summary>
    /// <param name="apply">An int representing the type of animation to be applied, off, on, or twinkling.</param>
    public void applyCurrentState(int apply)
    {
        // Sets the state of the Garland to the given state.
        myState = (GarlandStates)apply;
        // Values other than 0–2 match no case and leave both objects as they were.
        switch (myState)
        {
            // Garland goes off.
            case GarlandStates.Off:
                garlandStatic.SetActive(false);
                garlandTwinkle.SetActive(false);
                break;

            // Garland goes on.
            case GarlandStates.On:
                garlandStatic.SetActive(true);
                garlandTwinkle.SetActive(false);
                break;

            // Garland twinkles.
            case GarlandStates.Twinkle:
                garlandStatic.SetActive(true);
                garlandTwinkle.SetActive(true);
                break;

        }
    }
}
