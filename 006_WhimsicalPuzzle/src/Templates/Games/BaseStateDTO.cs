using System;

namespace Templates.Games
{
    /// <summary>
    /// Base of the data a game state is built with.
    /// </summary>
    [Serializable]
    public class BaseStateDTO
    {
    }
}
