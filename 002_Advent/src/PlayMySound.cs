/*
 * Plays the assigned clip once through the shared SFXPlayer, and does nothing when no clip is set.
 */
using UnityEngine;
using Advent.Core;

public class PlayMySound : MonoBehaviour
{
    public AudioClip mySound;

    public void playSound()
    {
        if (mySound != null)
        {
            SFXPlayer.instance.PlayOneShot(mySound);
        }
                    
    }
}
