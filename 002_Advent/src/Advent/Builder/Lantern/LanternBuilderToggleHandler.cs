/*
 * Maps toggle items whose names start with "colour" to a sprite specific to this lantern. All
 * other names fall back to the base path.
 */
using TMPro;
using UnityEngine;

namespace Advent.Builder.Lantern
{
    public class LanternBuilderToggleHandler : BuilderToggleHandler
    {
        private const string ColourPrefix = "colour";

        public override string GetSpritePath(string name)
        {
            if (!name.StartsWith(ColourPrefix))
            {
                return base.GetSpritePath(name);
            }

            // For example "colourRed" on builder 2 becomes "lantern2-Red". The prefix check is
            // case-sensitive.
            string spriteSuffix = name.Substring(ColourPrefix.Length);
            return $"lantern{builderManager.builderIndex}-{spriteSuffix}";
        }
    }
}
