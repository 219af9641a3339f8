/*
 * Plays builder sound effects for four named EventManager events, each mapped to one assignable
 * AudioClip. Listeners are registered in Start and removed in OnDestroy with the same handler
 * methods, so every registration has a matching removal. Each handler ignores the event payload
 * and does nothing when its clip is unassigned; otherwise it plays the clip through SFXPlayer's
 * interruptable call.
 */
using Advent.Core;
using UnityEngine;

namespace Advent.Builder
{
    public class BuilderSFX : MonoBehaviour
    {
        #region EVENTS
        /// <summary>
        /// These event keys are public and static so other builder code can dispatch exactly the
        /// strings this component listens for.
        /// </summary>
        public static string FIRST_COLUMN_SELECT = "FIRSTCOLUMNSELECT_BUILDERSFX";
        public static string SECOND_COLUMN_SELECT = "SECONDCOLUMNSELECT_BUILDERSFX";
        public static string SELECT_PLACED_OBJECT = "SELECTPLACEDOBJECT_BUILDERSFX";
        public static string PLACEOBJECT = "PLACEOBJECT_BUILDERSFX";
        #endregion

        #region SOUND
        /// <summary>
        /// Any clip may be left empty to silence its event.
        /// </summary>
        public AudioClip FirstColumnSound;
        public AudioClip SecondColumnSound;
        public AudioClip SelectPlacedSound;
        public AudioClip PlacementSound;
        #endregion

        void Start()
        {
            EventManager.instance.AddEventListener(FIRST_COLUMN_SELECT, PlayFirstColumnSound);
            EventManager.instance.AddEventListener(SECOND_COLUMN_SELECT, PlaySecondColumnSound);
            EventManager.instance.AddEventListener(SELECT_PLACED_OBJECT, PlaySelectObjectSound);
            EventManager.instance.AddEventListener(PLACEOBJECT, PlayPlacementSound);
        }

        #region EVENT
        public void OnDestroy()
        {
            EventManager.instance.RemoveEventListener(FIRST_COLUMN_SELECT, PlayFirstColumnSound);
            EventManager.instance.RemoveEventListener(SECOND_COLUMN_SELECT, PlaySecondColumnSound);
            EventManager.instance.RemoveEventListener(SELECT_PLACED_OBJECT, PlaySelectObjectSound);
            EventManager.instance.RemoveEventListener(PLACEOBJECT, PlayPlacementSound);
        }
        #endregion

        #region SOUND
        /// <summary>
        /// The payload is unused. An unassigned clip skips playback, and each call goes through
        /// PlaySFXInterruptable with a null second argument.
        /// </summary>
        public virtual void PlayPlacementSound(object e)
        {
            if (PlacementSound)
            {
                SFXPlayer.instance.PlaySFXInterruptable(PlacementSound, null);
            }
        }
        public virtual void PlayFirstColumnSound(object e)
        {
            if (FirstColumnSound)
            {
                SFXPlayer.instance.PlaySFXInterruptable(FirstColumnSound, null);
            }
        }

        public virtual void PlaySecondColumnSound(object e)
        {
            if (SecondColumnSound)
            {
                SFXPlayer.instance.PlaySFXInterruptable(SecondColumnSound, null);
            }
        }
        public virtual void PlaySelectObjectSound(object e)
        {
            if (SelectPlacedSound)
            {
                SFXPlayer.instance.PlaySFXInterruptable(SelectPlacedSound, null);
            }
        }
        #endregion
    }
}
