namespace Templates.Games
{
    /// <summary>
    /// A state the game state machine can hold, whatever its data.
    /// </summary>
    public interface IGameState
    {
        void Enter();
        void Exit();
    }
}
