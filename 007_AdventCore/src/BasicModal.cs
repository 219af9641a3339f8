using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// A modal window that shows and hides its own GameObject; subclasses add their content.
    /// </summary>
    public class BasicModal : MonoBehaviour
    {
        public virtual void showModal()
        {
            gameObject.SetActive(true);
        }

        public virtual void hideModal()
        {
            gameObject.SetActive(false);
        }
    }
}
