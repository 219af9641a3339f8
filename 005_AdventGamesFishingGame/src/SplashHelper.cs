using UnityEngine;
using Advent.Core;

namespace Advent.Games.FishingGame
{
    /// <summary>
    /// Lets an animation event play the splash sound through the event bus.
    /// </summary>
    public class SplashHelper : MonoBehaviour
    {
        public void OnSplashSFX()
        {
            EventManager.instance.DispatchEvent("FishingGame_Splash_SFX", null);
        }
    }
}
