using UnityEngine;

namespace Advent.Core.Books
{
    /// <summary>
    /// One page of a Book; pageID lets the book jump to it by name.
    /// </summary>
    public class BookPage : MonoBehaviour
    {
        public string pageID;

        public RectTransform rectTransform => this.GetRectTransform();
    }
}
