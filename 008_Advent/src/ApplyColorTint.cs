/*
 * Gives the sprite on this object its own copy of myMaterial and sets that copy's "_TintColor" and
 * "_Monochrome" shader properties. Awake makes the copy, then applies or hides the tint depending
 * on AlwaysApply and TintActive. Later calls to ApplyColor or HideColor change only this
 * renderer's copy.
 */
using UnityEngine;
using Advent.Core;

public class ApplyColorTint : MonoBehaviour
{
    public Material myMaterial;
    public Color myTintColor = new Color(1, 1, 1, 0);
    public bool monochromeMode;
    SpriteRenderer rend;

    public bool AlwaysApply;
    public bool TintActive;

    public void Awake()
    {
        rend = GetComponent<SpriteRenderer>();
        if (rend)
        {
            // Assigning a fresh Material instance keeps the property writes below from reaching
            // other renderers that use myMaterial.
            rend.material = new Material(myMaterial);
            if (AlwaysApply || TintActive)
                ApplyColor();
            else
                HideColor();
        }
    }

    public void ApplyColor(Color clr)
    {
        if (rend)
        {
            rend.material.SetColor("_TintColor", clr);
            // The shader flag is written as an int: 1 when monochromeMode is set, 0 otherwise.
            int monochrome = monochromeMode ? 1 : 0;
            rend.material.SetInt("_Monochrome", monochrome);
        }
    }

    public void ApplyColor()
    {
        if (rend)
        {
            rend.material.SetColor("_TintColor", myTintColor);
            int monochrome = monochromeMode ? 1 : 0;
            rend.material.SetInt("_Monochrome", monochrome);
        }
    }

    public void HideColor()
    {
        if (rend)
        {
            // Writes a zero colour and clears the monochrome flag whatever monochromeMode holds.
            rend.material.SetColor("_TintColor", new Color(0, 0, 0, 0));

            rend.material.SetInt("_Monochrome", 0);
        }
    }

}
