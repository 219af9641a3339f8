/*
 * Base for components that pick one of three Adjust methods once in Awake. Non-mobile devices get
 * desktop, small mobile screens get mobile, and screens over 7 inches get the mode set in
 * adjustForTablet.
 */
using UnityEngine;

namespace Advent.Core
{
    public abstract class AdjustByPlatform : MonoBehaviour
    {
        [SerializeField] protected TabletAdjustMode adjustForTablet;

        abstract protected void AdjustForMobile();
        abstract protected void AdjustForDesktop();
        abstract protected void AdjustForTablet();

        protected virtual void Awake()
        {
            if (DeviceUtils.isMobileDevice())
            {
                // The check is strictly greater, so a 7 inch device is treated as a phone. A
                // tablet mode matching none of the three cases adjusts nothing.
                if (DeviceUtils.DeviceDiagonalSizeInInches() > 7) //basically tablets
                {
                    switch (adjustForTablet)
                    {
                        case TabletAdjustMode.MatchMobile:
                            AdjustForMobile();
                            break;
                        case TabletAdjustMode.MatchDesktop:
                            AdjustForDesktop();
                            break;
                        case TabletAdjustMode.Custom:
                            AdjustForTablet();
                            break;
                    }
                }
                else
                {
                    AdjustForMobile();
                }
            } else {
                AdjustForDesktop();
            }

        }

    }
}
