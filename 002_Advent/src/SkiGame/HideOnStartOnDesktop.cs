/*
 * Deactivates its object at Start on any device that Unity does not report as handheld.
 */
using UnityEngine;

namespace SkiGame
{
    public class HideOnStartOnDesktop : MonoBehaviour
    {
        private void Start()
        {
            if (SystemInfo.deviceType != DeviceType.Handheld)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
