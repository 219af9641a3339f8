using UnityEngine;
using System.IO;

/// <summary>
/// Loads this snowflake's saved PNG from persistent data as a sprite, if one exists.
/// </summary>
public class GalleryDisplaySnowflake : MonoBehaviour
{
    public string snowflakeFilename;

    // Start is called before the first frame update
    void Start()
    {
        string filepath = Application.persistentDataPath + "/" + snowflakeFilename + ".png";
        if (File.Exists(filepath))
        {
            GetComponent<SpriteRenderer>().sprite = LoadNewSprite(filepath);
        }
    }

    /// <summary>
    /// 400 pixels per unit by default; a file that fails to decode gives a null texture and
    /// Sprite.Create then throws.
    /// </summary>
    public Sprite LoadNewSprite(string FilePath, float PixelsPerUnit = 400.0f)
    {
        // Load a PNG or JPG image from disk to a Texture2D, assign this texture to a new sprite and return its reference.
        Texture2D SpriteTexture = LoadTexture(FilePath);
        Sprite NewSprite = Sprite.Create(SpriteTexture, new Rect(0, 0, SpriteTexture.width, SpriteTexture.height), new Vector2(0.5f, 0.5f), PixelsPerUnit);
        return NewSprite;
    }

    public Texture2D LoadTexture(string FilePath)
    {
        if (File.Exists(FilePath))
        {
            byte[] fileBytes = File.ReadAllBytes(FilePath);
            // The 2x2 size is a placeholder; LoadImage resizes the texture to the image.
            Texture2D returnTexture = new Texture2D(2, 2);
            if (returnTexture.LoadImage(fileBytes))
            {
                return returnTexture;
            }
        }
        return null;
    }
}
