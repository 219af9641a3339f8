/*
 * JsonUtility records for a saved snowflake: its lines, each with a wedge index, a width and an
 * array of x, y, z points.
 */
using UnityEngine;
using Advent.Core;
using System;
using UnityEngine.SceneManagement;
using Vectrosity;
using UnityEngine.UI;

[System.Serializable]
public class SnowflakeDataObject
{
    public SnowflakeLineObject[] lines;
}

[System.Serializable]
public class SnowflakeLineObject
{
    public int wedgeId;
    public float lineWidth;
    public SnowflakePoint[] points;
}

[System.Serializable]
public class SnowflakePoint
{
    public float x;
    public float y;
    public float z;
}
