using UnityEngine;

namespace Advent.Core.Books
{
    /// <summary>
    /// The sounds a Book on the same GameObject plays; a missing clip plays nothing.
    /// </summary>
    public class BookSFXList : MonoBehaviour
    {
        public AudioClip pageTurn;
        public AudioClip openBook;
        public AudioClip goToCover;
        public AudioClip goToBackCover;
    }
}
