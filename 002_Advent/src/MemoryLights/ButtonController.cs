/*
 * Drives one pad of the memory game. On Start it registers its click handler and asks
 * GameController for its index in the Buttons array, and it reports that index on each click.
 * Highlighting swaps the Image colour between opaque and almost transparent white. The timed
 * variants run a coroutine that reverts the colour after a delay, and each new timed call cancels
 * the pending revert so only one is queued. After any scene unloads, timed highlight and flash
 * calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using UnityEngine.SceneManagement;

namespace MemoryLights
{
    public class ButtonController : MonoBehaviour
    {
        private Image img;
        private Color32 highlightColor = new Color32(255, 255, 255, 255);
        /// <summary>
        /// Alpha 1 out of 255 leaves an unlit pad almost invisible but not fully transparent.
        /// </summary>
        private Color32 notHighlightColor = new Color32(255, 255, 255, 1);

        private bool ishighlighted;
        public int ButtonValue;

        private Coroutine routine;

        public Button btn;
        private bool LeavingScene = false;
        private void Start()
        {
            img = GetComponent<Image>();
            btn.onClick.AddListener(Clicked);
            // GetButtonValue returns -1 if this button is not in GameController.Buttons, and -1
            // never matches a computer move.
            ButtonValue = GameController.instance.GetButtonValue(this);

            // Any scene unload sets the flag, which blocks later timed highlights and flashes on
            // this object.
            SceneManager.sceneUnloaded += (Scene scene) => LeavingScene = true;
        }

        public void Clicked()
        {
            // GameController runs this callback only when the press is accepted as correct, so
            // only right answers light the pad for half a second.
            GameController.instance.PlayerMove(ButtonValue, () =>
            {
                SetHighlight(true, 0.5f);
            });

        }

        public void SetInteractable(bool val)
        {
            btn.interactable = val;
        }
        public void SetHighlight(bool highlight)
        {
            ishighlighted = highlight;
            img.color = ishighlighted ? highlightColor : notHighlightColor;
        }
        public void SetHighlight(bool highlight, float timer)
        {
            if(img == null || LeavingScene)
            {
                return;
            }

            SetHighlight(highlight);

            if (routine != null)
            {
                StopCoroutine(routine);
            }
            // Restores the opposite state after the delay, e.g. SetHighlight(true, 0.5f) lights
            // now and dims 0.5 s later.
            routine = StartCoroutine(Timer(timer, () => 
            { 
                SetHighlight(!highlight); 
            }));
        }
        /// <summary>
        /// The loop breaks after its first wait, so this simply waits time seconds and then invokes
        /// action once.
        /// </summary>
        IEnumerator Timer(float time, System.Action action)
        {
            while (true)
            {
                yield return new WaitForSeconds(time);
                break;
            }
            action();
        }
        public void FlashColor(Color clr, float timer, bool overrideHighlight = true)
        {
            // Unlike the timed SetHighlight, the pending revert is cancelled before the early-exit
            // check, so a blocked flash still stops it.
            if (routine != null)
            {
                StopCoroutine(routine);
            }

            if (img == null || LeavingScene)
            {
                return;
            }

            // This sets the highlighted flag, then clr replaces the colour at once, and the revert
            // always ends dimmed whatever overrideHighlight was.
            SetHighlight(overrideHighlight);

            img.color = clr;
            routine = StartCoroutine(Timer(timer, () => 
            {
                ishighlighted = false;
                SetHighlight(ishighlighted); 
            }));
        }
    }
}
