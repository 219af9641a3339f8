using System.Collections.Generic;
using Advent.Core;
using UnityEngine;

/// <summary>
/// A decoration that cycles through its variants, one shown at a time; a click shows the next.
/// The state is the index of the variant shown.
/// </summary>
public class EasterEggCycle : MonoBehaviour, IAdventEEToggle, InteractiveObject
{
    public List<GameObject> variants = new List<GameObject>();
    public int currentState;

    public int playEE()
    {
        applyCurrentState((currentState + 1) % variants.Count);
        return currentState;
    }

    public void applyCurrentState(int apply)
    {
        currentState = apply;
        for (int i = 0; i < variants.Count; i++)
        {
            variants[i].SetActive(i == apply);
        }
    }

    /// <summary>
    /// Shows a random variant and returns its index, the state to save.
    /// </summary>
    public int applyRandom()
    {
        applyCurrentState(Random.Range(0, variants.Count));
        return currentState;
    }
}
