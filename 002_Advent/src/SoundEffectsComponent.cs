/*
 * Plays sound effects by index into clips. Static methods reach them through a shared instance
 * found via the GameObject named "SoundEffects". Move-card effects rotate through their own clip
 * list. Interruptable effects go through MusicPlayer's sfxPlayer instead of this object's
 * AudioSource.
 */
using UnityEngine;
using Advent.Core;

public class SoundEffectsComponent : MonoBehaviour
{
    static SoundEffectsComponent instance;

    [SerializeField]
    AudioSource source = null;
    [SerializeField]
    AudioClip[] clips = null;

    [SerializeField]
    private AudioClip[] moveCardClips = null;

    int moveCardClipIndex = 0;

    static SoundEffectsComponent GetSoundEffects()
    {
        GameObject s = GameObject.Find("SoundEffects");
        if (!s) return null;
        return s.GetComponent<SoundEffectsComponent>();
    }

    bool playSounds = true;

    void Start()
    {
        // Until Start has run, or when no such object exists, the static methods return without
        // playing anything.
        instance = GetSoundEffects();
    }

    public void Play(int effect)
    {
        if (!playSounds) return;
        AudioClip c = clips[effect];
        if(effect == (int)SoundEffect.MoveCard && moveCardClips.Length > 0)
        {
            c = moveCardClips[moveCardClipIndex];
            // Clips are used in turn: with three move-card clips, successive plays use 0, 1, 2, 0
            // and so on.
            moveCardClipIndex = (moveCardClipIndex + 1) % moveCardClips.Length;
        }
        if (c != null)
            source.PlayOneShot(c);
    }

    public static void PlayEffect(SoundEffect effect)
    {
        if (!instance) return;
        instance.Play((int)effect);
    }

    public static void PlayEffectInterruptable(SoundEffect effect)
    {
        if (!instance) return;
        instance.PlayInterruptable((int)effect);
    }

    public void PlayInterruptable(int effect)
    {
        if (!playSounds) return;
        AudioClip c = clips[effect];
        if (c != null)
        {
            MusicPlayer.instance.sfxPlayer.PlaySFXInterruptable(c);
        }
    }
}
