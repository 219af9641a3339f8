/*
 * Plays an AudioSource at a random pitch between minPitch and maxPitch, and does so on each enable
 * when playOnAwake is set.
 */
using UnityEngine;

public class PlaySfx : MonoBehaviour
{
    public AudioSource source;
    public float minPitch = 1f;
    public float maxPitch = 1f;
    public bool playOnAwake = true;

    private void OnEnable()
    {
        if(playOnAwake)
            Play();
    }

    public void Play()
    {
        // With both bounds at their default of 1, the pitch is always 1.
        source.pitch = Random.Range(minPitch, maxPitch);    
        source.Play();
    }
}
