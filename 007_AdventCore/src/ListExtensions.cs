using System.Collections.Generic;
using UnityEngine;

namespace Advent.Core
{
    public static class ListExtensions
    {
        public static void SwapItems<T>(this IList<T> list, int index0, int index1)
        {
            var temp = list[index0];
            list[index0] = list[index1];
            list[index1] = temp;
        }

        /// <summary>
        /// Walks from the end, swapping each item with a random index at or below it; the integer
        /// Random.Range excludes its upper bound.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                list.SwapItems(i, Random.Range(0, i + 1));
            }
        }
    }
}
