/*
 * Adds a lights animation under each toggle created for the "Lights" category, matched
 * case-insensitively. This happens only when the base handler returns a toggle and a prefab is
 * set.
 */
using TMPro;
using UnityEngine;

namespace Advent.Builder.Tree
{
    public class TreeBuilderToggleHandler : BuilderToggleHandler
    {
        [SerializeField]
        private GameObject lightsAnimationPrefab;

        public override GameObject AddToggle(string category, string item)
        {
            GameObject togg = base.AddToggle(category, item);
            if (togg != null && lightsAnimationPrefab != null && string.Equals(category, "Lights", System.StringComparison.OrdinalIgnoreCase))
            {
                // Passing false places the prefab relative to the toggle's transform.
                Instantiate(lightsAnimationPrefab, togg.transform, false);
            }

            return togg;
        }
    }
}
