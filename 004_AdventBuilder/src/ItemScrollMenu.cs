/*
 * Hides its scroll menu on close and then runs onCloseActions, to which the tray handler adds
 * DisableTray. The arrow methods give the ScrollRect a vertical velocity of scrollVelocity,
 * negative for up.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Advent.Builder
{
    public class ItemScrollMenu : MonoBehaviour
    {
        public ScrollRect ScrollingContent;
        public UnityAction onCloseActions;

        [SerializeField] private float scrollVelocity = 1000;

        public void OnCloseButton()
        {
            gameObject.SetActive(false);

            if (onCloseActions != null)
            {
                onCloseActions();
            }
        }

        public virtual void ArrowUp()
        {
            ScrollingContent.velocity = new Vector2(0, -scrollVelocity);
        }

        public virtual void ArrowDown()
        {
            ScrollingContent.velocity = new Vector2(0, scrollVelocity);
        }
    }
}
