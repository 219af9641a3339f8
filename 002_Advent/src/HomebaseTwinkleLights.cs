using Advent.Core;
using UnityEngine;

/// <summary>
/// Drives the Twinkling Lights Easter Egg in the Evermore Homebase.
/// </summary>
public class HomebaseTwinkleLights : MonoBehaviour, IAdventEEToggle, InteractiveObject
{
    /// <summary>
    /// The possible states of the Lights.
    /// </summary>
    public enum LightStates
    {
        /// <summary>
        /// The order matters: playEE steps with ++ and wraps past Twinkle back to Off.
        /// </summary>
        Off,
        On,
        Twinkle
    };

    /// <summary>
    /// The current state of the Lights.
    /// </summary>
    public LightStates myState;

    /// <summary>
    /// Light set in the Off State
    /// </summary>
    public GameObject staticLightsOff; // LightSet-Off

    /// <summary>
    /// Light set in the On state (may need to show both static on and animated intervals)
    /// </summary>
    public GameObject staticLightsOn; // LightSet-0n

    /// <summary>
    /// Light set in the Twinkling state.
    /// </summary>
    public GameObject animatedLights; // LightSet-Animated

    /// <summary>
    ///  Also show lights in the "On" state when animated lights are on. For those with reloadable animated states
    /// </summary>
    public bool CombineOnAndAnimated;

    /// <summary>
    /// Performs the On Interact action on this object. It is the implementation of the IAdventEEToggle interface.
    /// </summary>
    /// <returns>Returns the new state: 0 for off, 1 for on, or 2 for twinkling.</returns>
    public int playEE()
    {
        // Go to the next state.
        myState++;

        // If we move past twinkle, we want to go back to off.
        if (myState > LightStates.Twinkle)
        {
            myState = LightStates.Off;
        }
        // The same path is used for restoring saved state. The returned int is the new state.
        applyCurrentState((int)myState);
        return (int)myState;
    }

    /// <summary>
    /// Begin Lights State action based on the apply int. It is the implementation of the IAdventEEToggle interface.
    /// </summary>
    /// <param name="apply">An int representing the type of animation to be applied, off, on, or twinkling.</param>
    public void applyCurrentState(int apply)
    {
        myState = (LightStates)apply;


        // Values other than 0–2 match no case and leave the light sets unchanged.
        switch (myState)
        {
            // Light goes off.
            case LightStates.Off:
                staticLightsOff.SetActive(true);
                staticLightsOn.SetActive(false);
                animatedLights.SetActive(false);
                break;

            // Light goes on.
            case LightStates.On:
                staticLightsOff.SetActive(false);
                staticLightsOn.SetActive(true);
                animatedLights.SetActive(false);
                break;

            // Light twinkles.
            case LightStates.Twinkle:
                staticLightsOff.SetActive(false);
                // Some animated sets only show intervals, so the static "on" set is kept visible
                // beneath them when CombineOnAndAnimated is set.
                if(CombineOnAndAnimated)
                {
                    staticLightsOn.SetActive(true);
                }
                else
                {
                    staticLightsOn.SetActive(false);
                }
                animatedLights.SetActive(true);
                break;
        }
    }
}
