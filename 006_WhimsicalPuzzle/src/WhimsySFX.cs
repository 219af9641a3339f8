/*
 * Plays the win, snap and drop clips in response to three named events from the shared event
 * manager, subscribing in Start and unsubscribing in OnDestroy with the same handler methods so
 * each removal matches its registration.
 */
using UnityEngine;

public class WhimsySFX : MonoBehaviour
{
    public AudioClip snap;
    public AudioClip win;
    public AudioClip drop;

    void Start()
    {
        Advent.Core.EventManager.instance.AddEventListener("WHIMSY_WIN_SFX", PlayWinSound);
        Advent.Core.EventManager.instance.AddEventListener("WHIMSY_SNAP_SFX", PlaySnapSound);
        Advent.Core.EventManager.instance.AddEventListener("WHIMSY_DROP_SFX", PlayDropSound);
    }

    public void OnDestroy()
    {
        Advent.Core.EventManager.instance.RemoveEventListener("WHIMSY_WIN_SFX", PlayWinSound);
        Advent.Core.EventManager.instance.RemoveEventListener("WHIMSY_SNAP_SFX", PlaySnapSound);
        Advent.Core.EventManager.instance.RemoveEventListener("WHIMSY_DROP_SFX", PlayDropSound);
    }

    /// <summary>
    /// The event payload is ignored by all three handlers.
    /// </summary>
    private void PlayWinSound(object e)
    {
        PlaySound(win);
    }

    private void PlaySnapSound(object e)
    {
        PlaySound(snap);
    }

    private void PlayDropSound(object e)
    {
        PlaySound(drop);
    }

    void PlaySound(AudioClip clip)
    {
        // Passes the same clip for both parameters of the interruptable playback call.
        Advent.Core.SFXPlayer.instance.PlaySFXInterruptable(clip, clip);
    }
}
