using UnityEngine;

namespace Templates
{
    /// <summary>
    /// A popup that shows and hides its own GameObject; Initialize hands it the data it shows and
    /// the callbacks of its buttons.
    /// </summary>
    public abstract class BasePopup<TDto> : MonoBehaviour where TDto : BasePopupDTO
    {
        protected TDto _dto;

        public virtual void Initialize(TDto dto)
        {
            _dto = dto;
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
