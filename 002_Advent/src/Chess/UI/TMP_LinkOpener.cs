/*
 * Opens the URL of a TextMeshPro link tag when the user clicks on its text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Chess.UI {
    public class TMP_LinkOpener : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] TMP_Text text;

        void Awake () {
            if (text == null) {
                // With no text assigned in the inspector, it falls back to a TMP_Text on the same
                // GameObject.
                text = GetComponent<TMP_Text>();
            }
        }

        public void OnPointerClick (PointerEventData eventData) {
            // pressEventCamera is the camera that handled the press, needed for camera or
            // world-space canvases. The result is -1 when the click hit no link.
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(text, eventData.position, eventData.pressEventCamera);
            if (linkIndex == -1) {
                return; // was no link
            }
            
            TMP_LinkInfo linkInfo = text.textInfo.linkInfo[linkIndex];
            // The link's ID is passed unchanged as the URL.
            Application.OpenURL(linkInfo.GetLinkID());
        }
    }
}
