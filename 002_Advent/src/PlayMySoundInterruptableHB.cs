/*
 * Plays the assigned clip as an interruptable sound effect under the given key, if a clip is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayMySoundInterruptableHB : MonoBehaviour
{
    public AudioClip mySound;
    public string key;

    public void playSound() {
        if (mySound != null) {
            Advent.Core.SFXPlayer.instance.PlaySFXInterruptable(mySound, key);
        }
    }
}
