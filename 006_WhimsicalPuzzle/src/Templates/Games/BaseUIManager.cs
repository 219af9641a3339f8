using Advent.Core;
using UnityEngine;

namespace Templates.Games
{
    /// <summary>
    /// A game's UI: it starts listening in Awake, before any Start of the scene can dispatch to it,
    /// and stops when destroyed.
    /// </summary>
    public abstract class BaseUIManager : MonoBehaviour, IManager
    {
        [SerializeField]
        protected ConfirmModal _exitModal;

        protected virtual void Awake()
        {
            Initialize();
        }

        public abstract void Initialize();

        public abstract void Dispose();

        /// <summary>
        /// Asks before leaving the game; confirming goes back to the last hub.
        /// </summary>
        public virtual void ShowExitModal()
        {
            _exitModal.SetupModal(() => SceneNavigator.GoToLastHub(), () => { });
            _exitModal.showModal();
        }

        protected virtual void OnDestroy()
        {
            Dispose();
        }
    }
}
