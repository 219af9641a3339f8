/*
 * Holds a string and an image reference; nothing shown reads them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Builder
{
    public class TrayButton : MonoBehaviour
    {
        public string itemStr;
        public Image btnImage;
    }
}
