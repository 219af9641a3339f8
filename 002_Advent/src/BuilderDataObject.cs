using System;

/// <summary>
/// Plain serializable records for saving and restoring a decorator layout.
/// </summary>
[Serializable]
public class BuilderToggle
{
    /// <summary>
    /// Category and item are stored as strings, not indices.
    /// </summary>
    public string category; //this is for category slider 0 placeables, 1 backgrounds, 2 toppings etc
    public string item; //this is for what toggle it is within the category
}

[Serializable]
public class BuilderPlaceable {
    public float XPosition;
    public float YPosition;
    public float Rotation;
    public float Scale;
    /// <summary>
    /// SortingNumber records draw order so stacked items reload in the same order.
    /// </summary>
    public int SortingNumber;
    public bool flipX;
    public bool flipY;
    public string PrefabName;
}

[Serializable]
public class BuilderDataObject {
    public BuilderPlaceable[] placeables;
    public BuilderToggle[] toggles;
}

[Serializable]
public class FlowerBuilderDataObject : BuilderDataObject {
    public int vaseSortingIndex;
}

[Serializable]
public class BiscuitDecoratorDataObject : BuilderDataObject {
    public int biscuitVersion;
}
