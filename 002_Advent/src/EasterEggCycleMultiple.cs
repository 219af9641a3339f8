using System.Collections.Generic;
using Advent.Core;
using UnityEngine;

/// <summary>
/// A decoration made of several objects that change together: each variant is a group of objects
/// shown at once, the other groups hidden. The state is the index of the group shown.
/// </summary>
public class EasterEggCycleMultiple : MonoBehaviour, IAdventEEToggle, InteractiveObject
{
    [System.Serializable]
    public class VariantGroup
    {
        public List<GameObject> objects = new List<GameObject>();
    }

    public List<VariantGroup> variants = new List<VariantGroup>();
    public int currentState;

    public int playEE()
    {
        applyCurrentState((currentState + 1) % variants.Count);
        return currentState;
    }

    public void applyCurrentState(int apply)
    {
        currentState = apply;
        // Hide every group first, so an object shared by two groups ends shown.
        for (int i = 0; i < variants.Count; i++)
        {
            if (i == apply) continue;
            foreach (GameObject g in variants[i].objects)
            {
                g.SetActive(false);
            }
        }
        if (apply >= 0 && apply < variants.Count)
        {
            foreach (GameObject g in variants[apply].objects)
            {
                g.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Shows a random group and returns its index, the state to save.
    /// </summary>
    public int applyRandom()
    {
        applyCurrentState(Random.Range(0, variants.Count));
        return currentState;
    }
}
