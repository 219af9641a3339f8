/*
 * Plays indexed clips through one AudioSource; the static PlayEffect forwards to the component
 * found on the GameObject named SoundEffects, and does nothing until some Start has found it.
 */
using UnityEngine;

public class SoundEffectsComponent : MonoBehaviour
{
    [SerializeField] AudioSource source;
    [SerializeField] AudioClip[] clips;
    bool playSounds = true;

    private static SoundEffectsComponent instance;
    static SoundEffectsComponent GetSoundEffects()
    {
        GameObject soundEffectsObject = GameObject.Find("SoundEffects");
        if (!soundEffectsObject) return null;
        return soundEffectsObject.GetComponent<SoundEffectsComponent>();
    }

    void Start()
    {
        instance = GetSoundEffects();
    }

    public void Play(int effect)
    {
        if (!playSounds) return;

        // The enum value indexes clips directly, so the enum order must match the array order.
        AudioClip clip = clips[effect];
        if (clip != null)
        {
            source.PlayOneShot(clip);
        }
    }

    public static void PlayEffect(SoundEffect effect)
    {
        if (!instance) return;
        instance.Play((int)effect);
    }
}
