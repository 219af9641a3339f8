/*
 * Builds one health box per point of the player's maximum health from a template. Every frame it
 * colors boxes below the current health as filled and the rest as empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SkiGame
{
    public class HealthUI : MonoBehaviour
    {
        private readonly List<Image> healthboxes = new List<Image>();

        private Player player;

        public Color filledBoxColor;
        public Color emptyBoxColor;

        public RectTransform healthBarGroupParent;
        public Image healthboxTemplate;

        private void Awake()
        {
            player = FindObjectOfType<Player>();

            // Max health is read only once, here, so later changes to it do not add or remove
            // boxes.
            for (int i = 0; i < player.maxHealth; i++)
            {
                Image healthbox = Instantiate(healthboxTemplate, healthBarGroupParent);
                healthbox.gameObject.SetActive(true);
                healthboxes.Add(healthbox);
            }

            healthboxTemplate.gameObject.SetActive(false);
        }

        private void Update()
        {
            for(int i = 0; i < healthboxes.Count; i++)
            {
                // Example: health 2 with three boxes fills indices 0 and 1 and leaves index 2
                // empty.
                healthboxes[i].color = (i < player.health) ? filledBoxColor : emptyBoxColor;
            }
        }
    }
}
