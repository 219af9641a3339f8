using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Child helpers, in the global namespace so that every part can use them without a using.
/// </summary>
public static class HelperChildren
{
    /// <summary>
    /// The direct children in sibling order, inactive ones included.
    /// </summary>
    public static List<GameObject> GetChildren(GameObject parent)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in parent.transform)
        {
            children.Add(child.gameObject);
        }
        return children;
    }

    /// <summary>
    /// Destroys every direct child; as with Destroy, they go at the end of the frame.
    /// </summary>
    public static void DestroyAllChildren(Transform parent)
    {
        foreach (Transform child in parent)
        {
            Object.Destroy(child.gameObject);
        }
    }
}
