/*
 * Shows either the "on display" or the "display" button for one saved file, according to the
 * filename stored under OnDisplayPlayerPrefKey. When that key is missing, Start changes neither
 * button.
 */
using UnityEngine;

public class GalleryDisplayButtonBuilder : MonoBehaviour
{
    public string OnDisplayPlayerPrefKey = "SnowflakeOnDisplay";
    [SerializeField] private GameObject OnDisplayButton;
    [SerializeField] private GameObject DisplayButton;
    [SerializeField] private string filename;

    void Start()
    {
        if (PlayerPrefs.HasKey(OnDisplayPlayerPrefKey))
        {
            if (PlayerPrefs.GetString(OnDisplayPlayerPrefKey) == filename)
            {
                // Passing false only updates the buttons; the stored value already names this
                // file, so it is not rewritten.
                OnDisplayActive(false);
            }
            else
            {
                OnDisplayInactive();
            }
        }
    }

    /// <summary>
    /// With setValue true, the display choice is saved under the key, and the shared snowflake
    /// texture is cleared so it gets loaded again.
    /// </summary>
    public void OnDisplayActive(bool setValue)
    {
        OnDisplayButton.SetActive(true);
        DisplayButton.SetActive(false);
        if (setValue)
        {
            PlayerPrefs.SetString(OnDisplayPlayerPrefKey, filename);
            SnowflakeLineDrawer.grabTexture = null; // the hub reloads the picture of the flake now on display
        }
    }

    public void OnDisplayInactive()
    {
        OnDisplayButton.SetActive(false);
        DisplayButton.SetActive(true);
    }
}
