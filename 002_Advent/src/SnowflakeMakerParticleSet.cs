using UnityEngine;

/// <summary>
/// Uses the texture from sfm_GrabTextureOnExit for the particles if there is one, otherwise
/// defaultSprite.
/// </summary>
public class SnowflakeMakerParticleSet : MonoBehaviour
{
    public ParticleSystemRenderer myParticles;
    public Texture2D defaultSprite;
    private void Awake()
    {
        Texture2D NewTexture = sfm_GrabTextureOnExit.grabTexture;
        if (NewTexture != null)
        {
            myParticles.material.SetTexture("_MainTex", NewTexture);
        }
        else
        {
            Debug.Log("Did not find generated texture2D");
            myParticles.material.SetTexture("_MainTex", defaultSprite);
        }
    }
}
