/*
 * Converts between square indexes, file and rank numbers and names like "e4", with the file in the
 * low three bits of the index and the rank in the next three.
 */
namespace Chess.Core
{
    /// <summary>Square 0 is a1, 7 is h1, 63 is h8.</summary>
    public static class BoardHelper
    {
        public const string fileNames = "abcdefgh";
        public const string rankNames = "12345678";

        public static int RankIndex (int squareIndex) => squareIndex >> 3;

        public static int FileIndex (int squareIndex) => squareIndex & 0b000111;

        public static int IndexFromCoord (int fileIndex, int rankIndex) => rankIndex * 8 + fileIndex;

        public static bool LightSquare (int fileIndex, int rankIndex) => (fileIndex + rankIndex) % 2 != 0;

        /// <summary>
        /// The empty string makes the two chars join as text instead of adding as numbers; square
        /// 12 gives "e2".
        /// </summary>
        public static string SquareNameFromIndex (int squareIndex) =>
            fileNames[FileIndex (squareIndex)] + "" + rankNames[RankIndex (squareIndex)];

        public static int SquareIndexFromName (string name) =>
            IndexFromCoord (fileNames.IndexOf (name[0]), rankNames.IndexOf (name[1]));
    }
}
