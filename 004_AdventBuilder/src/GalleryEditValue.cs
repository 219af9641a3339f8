/*
 * Holds the value GalleryManager stores under the builder edit key on click.
 */
using UnityEngine;

namespace Advent.Builder
{
    public class GalleryEditValue : MonoBehaviour
    {
        public string builderEditValue;
    }
}
