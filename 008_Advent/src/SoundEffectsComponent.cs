/*
 * Plays clips by index from a clip array. The static PlayEffect casts a SoundEffect to its integer
 * value and forwards it to the instance found in Start on a GameObject named "SoundEffects". If no
 * such object exists, or its Start has not run yet, calls return without playing.
 */
using UnityEngine;

public class SoundEffectsComponent : MonoBehaviour
{
    private static SoundEffectsComponent instance;
    [SerializeField] private AudioSource source;
    [SerializeField] private AudioClip[] clips;

    private bool playSounds = true;

    private static SoundEffectsComponent GetSoundEffects()
    {
        GameObject go = GameObject.Find("SoundEffects");

        if (!go)
            return null;

        return go.GetComponent<SoundEffectsComponent>();
    }

    private void Start()
    {
        // Looks up the named object rather than using this, so instance stays null when that
        // object is missing.
        instance = GetSoundEffects();
    }

    public void Play(int effect)
    {
        if (!playSounds)
            return;

        // The enum's integer value indexes the array directly, so enum order must match clip
        // order, and an out-of-range value throws. Null entries are skipped.
        AudioClip clip = clips[effect];

        if (clip != null)
            source.PlayOneShot(clip);
    }

    public static void PlayEffect(SoundEffect effect)
    {
        if(!instance)
            return;

        instance.Play((int)effect);
    }
}
