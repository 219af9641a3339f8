/*
 * Shows the player's drawn snowflake as a horizontal strip of faces and slides it so one face is
 * in view. Awake builds a sprite from the texture captured by SnowflakeLineDrawer. It falls back
 * to defaultSprite when there is no capture, no save file named after SnowflakeFilename, or a save
 * file of 20 bytes or less, and then it calls SetToFace with CurrentFace.
 */
using UnityEngine;

public class SnowflakeHomebase : MonoBehaviour
{
    SpriteRenderer mySpriteRenderer;
    public GameObject Snowflake;
    public int CurrentFace;
    public Sprite defaultSprite;
    int TotalWidth;
    float TileWidth;
    public int TotalFlakes=5;
    public bool flipped;
    public GameObject SnowflakeString;
    public string SnowflakeFilename;

    void Awake()
    {
        mySpriteRenderer = Snowflake.GetComponent<SpriteRenderer>();
        Texture2D snapshot = SnowflakeLineDrawer.grabTexture;

        if (snapshot != null)
        {
            Sprite newSprite = Sprite.Create(
                snapshot,
                new Rect(0, 0, snapshot.width, snapshot.height),
                new Vector2(0, 1f)
            );
            mySpriteRenderer.sprite = newSprite;
            var savePath = Application.persistentDataPath + "/" + SnowflakeFilename + ".json";

            if (!System.IO.File.Exists(savePath))
            {
                mySpriteRenderer.sprite = defaultSprite;
            }
            else
            {
                var fileInfo = new System.IO.FileInfo(savePath);
                if (fileInfo.Length <= 20)
                {
                    mySpriteRenderer.sprite = defaultSprite;
                }
            }
        }
        else {
            mySpriteRenderer.sprite = defaultSprite;
        }
        SetToFace(CurrentFace);
    }

    public void SetToFace(int NewFace) {
        TotalWidth = mySpriteRenderer.sprite.texture.width;
        // TotalWidth / TotalFlakes is integer division, done before the /100f. For example, a
        // 2003-pixel texture with 5 flakes gives 400 pixels, which is 4 units per tile.
        TileWidth = TotalWidth/TotalFlakes/100f;
        float TranslateTo = (-(NewFace * TileWidth)* gameObject.transform.localScale.x); 
		Debug.Log(TranslateTo.ToString() + " " + gameObject.transform.localScale.x.ToString());
        // Translate moves relative to the current position, so a second call adds to the first
        // offset. With a 4-unit tile, face 2 and a scale of 0.5, it moves -4 units.
        Snowflake.transform.Translate(TranslateTo,0,0);
    }


}
