/*
 * One selectable option of a BuilderDropdown: it shows its sprite, takes its sorting order and
 * collider state from the owning dropdown, and on Select asks that dropdown to choose it by its
 * location string.
 */
using UnityEngine;

namespace Advent.Builder
{
    public class BuilderDropdownElement : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private new Collider2D collider;

        private BuilderDropdown builderDropdown;

        public string Location { get; private set; }

        public void Initialize(BuilderDropdown builderDropdown, string location)
        {
            this.builderDropdown = builderDropdown;
            this.Location = location;
        }

        /// <summary>
        /// The null checks let an element without a collider or renderer be configured without
        /// exceptions.
        /// </summary>
        public void DisableCollider()
        {
            if (collider != null)
            {
                collider.enabled = false;
            }
        }

        public void EnableCollider()
        {
            if (collider != null)
            {
                collider.enabled = true;
            }
        }

        public void SetSprite(Sprite sprite)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = sprite;
            }
        }

        public void SetSortingOrder(int sortingOrder)
        {
            if (spriteRenderer != null)
            {
                spriteRenderer.sortingOrder = sortingOrder;
            }
        }

        /// <summary>
        /// Requires Initialize first, since builderDropdown is null until then; the selection
        /// raises the value-change event.
        /// </summary>
        public void Select()
        {
            builderDropdown.SetValue(Location);
        }
    }
}
