namespace Templates.Games
{
    /// <summary>
    /// A game state built with its data; it is Running from Enter until Exit.
    /// </summary>
    public abstract class BaseGameState<TDto> : IGameState where TDto : BaseStateDTO
    {
        protected TDto _dto;

        private StateStatus _status = StateStatus.NotRunning;

        protected BaseGameState(TDto dto)
        {
            _dto = dto;
        }

        protected bool IsCurrentStatus(StateStatus status)
        {
            return _status == status;
        }

        public virtual void Enter()
        {
            _status = StateStatus.Running;
        }

        public virtual void Exit()
        {
            _status = StateStatus.NotRunning;
        }
    }
}
