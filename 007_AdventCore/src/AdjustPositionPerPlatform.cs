/*
 * Moves a list of UI elements to per-platform positions. The base class picks desktop, tablet or
 * mobile in Awake, and each override passes every entry's matching Vector2 to one shared setter.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Core
{
        /// <summary>
        /// Inspector-edited record holding one element and its three candidate positions.
        /// </summary>
        [System.Serializable]
        public class PositionEntry
        {
            public RectTransform transform;
            public Vector2 desktopPosition;
            public Vector2 tabletPosition;
            public Vector2 mobilePosition;
            [Tooltip("Controls how the RectTransform position is adjusted for different platforms. When checked: uses localPosition (relative to parent). When unchecked: uses anchoredPosition (relative to anchors).")]
            public bool useLocalPosition;
        }

        public class AdjustPositionPerPlatform : AdjustByPlatform
        {
            /// <summary>
            /// Entries are applied in list order, so an element listed twice ends at its last
            /// entry's position.
            /// </summary>
            [SerializeField] List<PositionEntry> goToAdjust;
        
            protected override void AdjustForMobile()
            {
                foreach (var entry in goToAdjust)
                {
                    SetEntryPosition(entry, entry.mobilePosition);
                }
            }

            protected override void AdjustForDesktop()
            {
                foreach (var entry in goToAdjust)
                {
                    SetEntryPosition(entry, entry.desktopPosition);
                }
            }

            protected override void AdjustForTablet()
            {
                foreach (var entry in goToAdjust)
                {
                    SetEntryPosition(entry, entry.tabletPosition);
                }
            }

            /// <summary>
            /// A Vector2 assigned to localPosition becomes a Vector3 with z 0, so local placement
            /// drops any depth. anchoredPosition takes the Vector2 as is, relative to the element's
            /// anchors.
            /// </summary>
            void SetEntryPosition(PositionEntry entry, Vector2 position)
            {
                if (entry.useLocalPosition)
                {
                    entry.transform.localPosition = position;
                }
                else
                {
                    entry.transform.anchoredPosition = position;
                }
            }
        }
}
