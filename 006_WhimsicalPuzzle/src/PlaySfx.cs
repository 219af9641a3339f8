/*
 * Plays the AudioSource at a random pitch, on each enable while playOnAwake is set.
 */
using UnityEngine;

public class PlaySfx : MonoBehaviour
{
    public AudioSource source;
    public float minPitch = 1f;
    public float maxPitch = 1f;

    public bool playOnAwake = true;

    void OnEnable()
    {
        if (playOnAwake)
            Play();
    }

    public void Play()
    {
        // Equal bounds, as defaulted, give pitch 1.
        source.pitch = Random.Range(minPitch, maxPitch);
        source.Play();
    }
}
