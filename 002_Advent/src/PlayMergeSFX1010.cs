/*
 * Plays one sound for a board match. The clip depends on how many rows and columns were cleared,
 * and the pitch is random between minPitch and maxPitch, which is fixed at 1 with the defaults.
 */
using UnityEngine;

public class PlayMergeSFX1010 : MonoBehaviour
{
    public AudioSource source;

    public AudioClip matchRow;
    public AudioClip matchColumn;
    public AudioClip matchMultiple;
    public AudioClip matchError;

    public float minPitch = 1f, maxPitch = 1f;
    public bool playOnAwake = true;

    public void Play(int rowsMatched, int columnsMatched)
    {
        // Set our Random Pitch Sequence based on the minPitch and maxPitch
        this.source.pitch = Random.Range(minPitch, maxPitch);
        // One row alone or one column alone picks its own clip. Any other count with at least one
        // line, such as 1 row plus 1 column or 2 rows, picks matchMultiple, and 0 rows with 0
        // columns picks matchError.
        if (rowsMatched == 1 && columnsMatched == 0)
        {
            this.source.clip = matchRow;
        }
        else if (rowsMatched == 0 && columnsMatched == 1)
        {
            this.source.clip = matchColumn;
        }
        else if (rowsMatched == 1 || columnsMatched == 1)
        {
            this.source.clip = matchMultiple;
        }
        else if (rowsMatched > 1 || columnsMatched > 1)
        {
            this.source.clip = matchMultiple;
        }
        else
        {
            this.source.clip = matchError;
        }
        

        // Play it out to the world!
        this.source.Play();
    }
}
