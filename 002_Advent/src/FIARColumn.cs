using UnityEngine;

/// <summary>
/// The clickable collider of one board column (tagged "Player"). Checkers spawn at
/// spawnLocation and fall to targetlocation, which rises by one slot with every drop; StartY is
/// the bottom slot it returns to on reset.
/// </summary>
public class FIARColumn : MonoBehaviour
{
    [Tooltip("Column number, 1 for the leftmost.")]
    public int col;
    public Vector3 spawnLocation;
    public Vector3 targetlocation;

    [HideInInspector]
    public int CheckerCount;

    public float StartY { get; private set; }

    void Awake()
    {
        StartY = targetlocation.y;
    }
}
