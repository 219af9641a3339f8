/*
 * Shows a TriPeaks background sprite chosen by an index saved in PlayerPrefs under backgroundKey.
 * Awake applies the saved index. Start applies it again with defaultBackground as the fallback,
 * then binds the optional dropdown so that a change saves the index and swaps the sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SolitaireBackgroundSelector : MonoBehaviour
{
    public SpriteRenderer background;
    public Dropdown dropDown;
    public string backgroundKey = "solitaireBackground";


    public int defaultBackground = 0;

    void Awake()
    {
        SetBackground();
    }

    void Start()
    {
        int backgroundIndex = PlayerPrefs.GetInt(backgroundKey, defaultBackground);
        SetBackground(backgroundIndex);
        
        if (dropDown != null)
        {
            dropDown.onValueChanged.AddListener(ChangeBackground);
            // This is set after the listener is added. If the saved index differs from the
            // dropdown's current value, ChangeBackground runs and re-saves that same index.
            dropDown.value = PlayerPrefs.GetInt(backgroundKey, defaultBackground);
        }
    }

    public void ChangeBackground(int backgroundIndex = 0)
    {
        PlayerPrefs.SetInt(backgroundKey, backgroundIndex);
        SetBackground(backgroundIndex);
    }

    public void SetBackground(int backgroundIndexOverride = 0)
    {
        int backgroundIndex = backgroundIndexOverride;
        // An argument of 0 means "use the saved index", so 0 cannot force bg1 while another index
        // is saved. An index of 2 loads Images/TriPeaks/bg3.
        if (backgroundIndexOverride == 0)
        {
            backgroundIndex = PlayerPrefs.GetInt(backgroundKey, 0);
        }
        Sprite sprite = Resources.Load<Sprite>(string.Format("Images/TriPeaks/bg{0}", backgroundIndex+1));
        if (sprite != null)
        {
            background.sprite = sprite;
        }
    }


}
