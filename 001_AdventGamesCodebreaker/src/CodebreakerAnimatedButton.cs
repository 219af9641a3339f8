/*
 * Gives a UI element press feedback. While a pointer is held down, the element shrinks to 90% and
 * its Image turns grey. On release, it returns to full size and plain white.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Advent.Games.Codebreaker
{
    public class CodebreakerAnimatedButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        Vector3 scaleDownSize = new Vector3(0.9f, 0.9f, 1f);
        Vector3 normalSize = new Vector3(1f, 1f, 1f);
        Color pressedColor = new Color(0.54f, 0.54f, 0.54f);

        public void OnPointerDown(PointerEventData eventData)
        {
            gameObject.transform.localScale = scaleDownSize;
            // Needs an Image on the same GameObject. On release the color is set to white,
            // whatever it was before the press.
            gameObject.GetComponent<Image>().color = pressedColor;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            gameObject.transform.localScale = normalSize;
            gameObject.GetComponent<Image>().color = Color.white;
        }
    }
}
