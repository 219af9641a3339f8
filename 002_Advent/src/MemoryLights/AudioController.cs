/*
 * Plays the memory game's sound cues through the shared SFXPlayer: one clip per button index, plus
 * clips for a wrong press, round over and play again. Round-over and play-again clips are skipped
 * when unassigned.
 */
using Advent.Core;
using System.Transactions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MemoryLights
{
    public class AudioController : MonoBehaviour
    {
        /// <summary>
        /// The slot index matches a button's value (0–3), which is its position in
        /// GameController.Buttons, so a move number picks its own sound.
        /// </summary>
        public AudioClip[] ButtonAudio = new AudioClip[4];
        public AudioClip WrongChoiceAudio;
        public AudioClip PlayAgainAudio;
        public AudioClip RoundOverAudio;

        public void PlayButton(int index)
        {
            // Out-of-range indices are logged and dropped instead of throwing, e.g. the -1 a
            // button gets when it is missing from the Buttons array.
            if (index < 0 || index >= ButtonAudio.Length)
            {
                Debug.Log("Invalid Number Index " + index);
                return;
            }
            SFXPlayer.instance.PlayOneShot(ButtonAudio[index]);
        }

        public void PlayWrong()
        {
            SFXPlayer.instance.PlayOneShot(WrongChoiceAudio);
        }

        public void PlayRoundOver()
        {
            if (RoundOverAudio != null)
            {
                SFXPlayer.instance.PlayOneShot(RoundOverAudio);
            }
        }

        public void OnPlayAgain()
        {
            if(PlayAgainAudio != null)
            {
                SFXPlayer.instance.PlayOneShot(PlayAgainAudio);
            }
        }
    }
}
