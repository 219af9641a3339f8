using UnityEngine;

/// <summary>
/// Uses the texture from SnowflakeLineDrawer.grabTexture for the particles if there is one, otherwise
/// defaultSprite.
/// </summary>
public class SnowflakeMakerParticleSet : MonoBehaviour
{
    public ParticleSystemRenderer myParticles;
    public Texture2D defaultSprite;
    private void Awake()
    {
        Texture2D NewTexture = SnowflakeLineDrawer.grabTexture;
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
