using UnityEngine;

/// <summary>
/// Colour alpha helpers, in the global namespace so that every part can use them without a using.
/// </summary>
public static class HelperAlpha
{
    /// <summary>
    /// Returns a copy of color with the given alpha; Color is a value type, so the caller must
    /// assign the result.
    /// </summary>
    public static Color SetAlphaValue(Color color, float alpha)
    {
        color.a = alpha;
        return color;
    }
}
