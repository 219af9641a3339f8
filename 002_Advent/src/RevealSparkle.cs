/*
 * Emits sparkles shaped from the sprite being revealed. It counts overlapping reveals so the shape
 * falls back to the Blank sprite only when all of them have finished.
 */
using UnityEngine;

public class RevealSparkle : MonoBehaviour
{
    public ParticleSystem SparkleParticles;
    public SpriteRenderer Blank;
    /// <summary>
    /// Number of playEE calls not yet matched by an EEdone call.
    /// </summary>
    int Sparkling;


    void Start()
    {
        SparkleParticles.Stop();
    }

    public void playEE(SpriteRenderer mySprite)
    {
        var ShadeModule = SparkleParticles.shape;
        ShadeModule.spriteRenderer = mySprite;
        SparkleParticles.Play();
        Sparkling += 1;
    }

    public void EEdone()
    {
        Sparkling -= 1;
        // Uses <= so the swap to Blank still happens if EEdone is called more often than playEE.
        if (Sparkling <= 0)
        {
            var ShadeModule = SparkleParticles.shape;
            ShadeModule.spriteRenderer = Blank;
        }
    }
}
