/*
 * MonoBehaviour whose only member is an Awake method with no statements.
 */
using UnityEngine;
using Advent.Core;

public class EnableSixtyFramesPerSecond : MonoBehaviour
{
    void Awake()
    {
    }
}
