using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List helpers, in the global namespace so that every part can use them without a using.
/// </summary>
public static class HelperList
{
    /// <summary>
    /// Shuffles the list in place (Fisher-Yates, every order equally likely) and returns it.
    /// </summary>
    public static List<T> ShuffleList<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T temp = list[i];
            list[i] = list[j];
            list[j] = temp;
        }
        return list;
    }
}
