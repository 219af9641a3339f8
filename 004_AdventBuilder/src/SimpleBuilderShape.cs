/*
 * A clickable sprite that passes each pointer click to the builder, tagged with its configured
 * shape number. On desktop devices, hovering shows a selector object and leaving hides it. Awake
 * caches the renderer and collider so the builder can swap sprites and turn clicks on or off.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Advent.Builder
{
    public class SimpleBuilderShape : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] GameObject selector;
        /// <summary>
        /// Must equal this shape's position in the builder's shapes and shapeSprites lists.
        /// </summary>
        [SerializeField] int shapeNumber;
        [SerializeField] SimpleBuilder simpleBuilder;

        private SpriteRenderer spriteRenderer;

        public SpriteRenderer SpriteRenderer { get => spriteRenderer; }
        public Collider2D Collider { get => collider; }

        private Collider2D collider;

        private void Awake()
        {
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            collider = gameObject.GetComponent<Collider2D>();
        }

        public void OnPointerClick(PointerEventData data)
        {
            simpleBuilder.GoNextSprite(shapeNumber);
        }

        public void OnPointerEnter(PointerEventData data)
        {
            // On handheld devices the selector is never shown.
            if (SystemInfo.deviceType == DeviceType.Desktop)
            {
                selector.SetActive(true);
            }
        }

        public void OnPointerExit(PointerEventData data)
        {
            if (SystemInfo.deviceType == DeviceType.Desktop)
            {
                selector.SetActive(false);
            }
        }
    }
}
