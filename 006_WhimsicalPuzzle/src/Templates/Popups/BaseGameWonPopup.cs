using UnityEngine;

namespace Templates.Popups
{
    /// <summary>
    /// The popup shown when a game is won; it opens in front of the board and the rest of the UI.
    /// </summary>
    public abstract class BaseGameWonPopup<TDto> : BasePopup<TDto> where TDto : BasePopupDTO
    {
        public override void Show()
        {
            transform.SetAsLastSibling();
            base.Show();
        }
    }
}
