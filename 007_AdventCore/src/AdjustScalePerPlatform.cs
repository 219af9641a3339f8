/*
 * Scales every listed object uniformly in x and y by the factor for the platform the base class
 * picks in Awake, keeping z at 1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Core
{
    public class AdjustScalePerPlatform : AdjustByPlatform
    {
        [SerializeField] List<GameObject> goToAdjust;

        /// <summary>
        /// Defaults are 0.9 on phones, 0.75 on tablets and 0.6 on desktop; values set on the
        /// component replace them.
        /// </summary>
        [SerializeField] float mobileScale = 0.9f;
        
        [SerializeField] float desktopScale = 0.6f;
        
        [SerializeField] float tabletScale = 0.75f;
        
        protected override void AdjustForMobile()
        {
            foreach(GameObject entry in goToAdjust)
            {
                entry.transform.localScale = new Vector3(mobileScale,mobileScale,1);
            }
        }

        protected override void AdjustForDesktop()
        {
            foreach(GameObject entry in goToAdjust)
            {
                entry.transform.localScale = new Vector3(desktopScale,desktopScale,1);
            }
        }

        protected override void AdjustForTablet()
        {
            foreach(GameObject entry in goToAdjust)
            {
                entry.transform.localScale = new Vector3(tabletScale,tabletScale,1);
            }
        }
    }
}
