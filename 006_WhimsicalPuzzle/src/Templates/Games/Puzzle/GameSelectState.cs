namespace Templates.Games.Puzzle
{
    /// <summary>
    /// Choosing a puzzle: asks the UI to open the select popup with the puzzles on offer.
    /// </summary>
    public class GameSelectState : BaseGameState<GameSelectStateDTO>
    {
        public GameSelectState(GameSelectStateDTO dto) : base(dto)
        {

        }

        public override void Enter()
        {
            base.Enter();

            _dto.EventManager.DispatchEvent(TemplatePuzzleEvents.ShowGameSelectPopup, new GameTypeSelectPopupDTO
            {
                GameTypeAssetsSO = _dto.GameTypeAssetsSO,
                OnGameTypeSelected = _dto.OnGameTypeSelected
            });
        }
    }
}
