/*
 * On Awake, sets the local position of each listed object to one of three configured vectors,
 * chosen by device type.
 */
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;

namespace Advent.Games.TileSlider
{
    public class TileSliderAdjustPosition : MonoBehaviour
    {
        public List<GameObject> goToAdjust;

        public Vector3 mobilePosition = Vector3.zero;
        public Vector3 tabletPosition = Vector3.zero;
        public Vector3 desktopPosition = Vector3.zero;

        void Awake()
        {
            AdjustGOs();
        }

        void AdjustGOs()
        {
            Vector3 targetPosition = GetPosition();

            foreach (GameObject go in goToAdjust)
                go.transform.localPosition = targetPosition;

        }

        /// <summary>
        /// Non-mobile devices get the desktop position. Among mobile devices, a false result from
        /// isMobile(7) picks the tablet position, and anything else picks the mobile position.
        /// </summary>
        public Vector3 GetPosition()
        {
            if (!DeviceUtils.isMobileDevice())
                return desktopPosition;

            if (!DeviceUtils.isMobile(7))
                return tabletPosition;

            return mobilePosition;
        }
    }
}
