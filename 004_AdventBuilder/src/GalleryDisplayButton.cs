/*
 * Shows either the on-display or the not-on-display button object for one saved build. The choice
 * is made by comparing the PlayerPrefs display key with this object's filename.
 */
using UnityEngine;

namespace Advent.Builder
{
    public class GalleryDisplayButton : MonoBehaviour
    {
        [SerializeField] private GameObject OnDisplayButton;
        [SerializeField] private GameObject NotOnDisplayButton;
        [SerializeField] private string filename;
        [SerializeField] private BuilderSpecificInfo builderInfo;

        void Start()
        {
            // If the key is absent, neither button is changed and both keep their scene state.
            if (PlayerPrefs.HasKey(builderInfo.builderDisplayKey))
            {
                if (PlayerPrefs.GetString(builderInfo.builderDisplayKey) == this.filename)
                {
                    // false shows the active state without rewriting the stored value.
                    OnDisplayActive(false);
                }
                else
                {
                    OnDisplayInactive();
                }
            }
        }

        public void OnDisplayActive(bool setValue)
        {
            OnDisplayButton.SetActive(true);
            NotOnDisplayButton.SetActive(false);
            if(setValue)
            {
                // Only a click, through GalleryManager, stores this filename as the one on
                // display.
                PlayerPrefs.SetString(builderInfo.builderDisplayKey, this.filename);
            }
        }

        public void OnDisplayInactive()
        {
            OnDisplayButton.SetActive(false);
            NotOnDisplayButton.SetActive(true);
        }
    }
}
