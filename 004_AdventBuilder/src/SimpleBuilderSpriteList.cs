/*
 * Holds one shape's alternative sprites, chosen by the builder's per-shape index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Builder
{
    [System.Serializable]
    public struct SimpleBuilderSpriteList
    {
        [SerializeField] public List<Sprite> Shapes;
    }
}
