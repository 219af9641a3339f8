using System;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Core.Books
{
    /// <summary>
    /// The parts of a Book's UI: the covers, the open spread with its two page slots, and the
    /// page-turn buttons.
    /// </summary>
    [Serializable]
    public class BookUIElements
    {
        public RectTransform coverPage;
        public RectTransform backCoverPage;
        public GameObject bookGameObject;
        public RectTransform leftPagePosition;
        public RectTransform rightPagePosition;
        public Button nextButton;
        public Button prevButton;
    }
}
