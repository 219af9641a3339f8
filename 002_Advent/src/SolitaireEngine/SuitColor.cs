namespace SolitaireEngine
{
    public enum SuitColor
    {
        /// <summary>
        /// Unknown is 0, so an unset SuitColor field reads as Unknown.
        /// </summary>
        Unknown = 0,
        Red,
        Black
    }
}
