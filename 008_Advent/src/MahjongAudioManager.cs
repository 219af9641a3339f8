/*
 * Holds the mahjong game's sound clips and plays them as one-shots through
 * MusicPlayer.instance.sfxPlayer. Awake publishes the component through the static Instance so
 * other code can call it. PlayTileSelect and PlayClipSelect play the same clip.
 */
using UnityEngine;
using Advent.Core;

public class MahjongAudioManager : MonoBehaviour
{
    public static MahjongAudioManager Instance;
    [SerializeField] private AudioClip clipSelect;
    [SerializeField] private AudioClip clipMatch;
    [SerializeField] private AudioClip clipShuffle;
    [SerializeField] private AudioClip clipIncorrect;
    [SerializeField] private AudioClip win;

    void Awake()
    {
        // Each Awake overwrites Instance, so the most recently woken manager is the one reached.
        Instance = this;
    }

    public void PlayWinSound()
    {
        // Needs MusicPlayer.instance and its sfxPlayer to exist when called.
        MusicPlayer.instance.sfxPlayer.PlayOneShot(win);
    }

    public void PlayOnboardSelect()
    {
    }

    public void PlayTileSelect()
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(clipSelect);
    }

    public void PlayTileDeselect()
    {
    }


    public void PlayClipSelect()
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(clipSelect);
    }

    public void PlayClipMatch()
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(clipMatch);
    }
    
    public void PlayClipShuffle()
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(clipShuffle);
    }

    public void PlayClipMismatch()
    {
        MusicPlayer.instance.sfxPlayer.PlayOneShot(clipIncorrect);
    }
}
