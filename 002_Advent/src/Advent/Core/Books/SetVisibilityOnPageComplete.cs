using UnityEngine;

namespace Advent.Core.Books
{
    /// <summary>
    /// Base of the objects that show (setVisible) or hide when the page of a day is complete.
    /// </summary>
    public class SetVisibilityOnPageComplete : MonoBehaviour
    {
        [SerializeField]
        protected bool setVisible = true;
        [SerializeField]
        protected int day;
    }
}
