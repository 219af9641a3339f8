/*
 * Event names that the game's components exchange through the shared EventManager. DIFFICULTY also
 * serves as the PlayerPrefs key for the saved difficulty.
 */
using UnityEngine;

namespace Advent.Games.Codebreaker
{
    public class CodebreakerEvents
    {
        public static readonly string PIECE_SET = "Codebreaker_PieceSet";
        public static readonly string SUBMIT_GUESS = "Codebreaker_SubmitGuess";
        public static readonly string GO_NEXT_ATTEMPT = "Codebreaker_NextAttempt";
        public static readonly string GUESS_RESULT = "Codebreaker_GuessResult";
        public static readonly string GAME_WON = "Codebreaker_GameWon";
        public static readonly string GAME_LOST = "Codebreaker_GameLost";
        public static readonly string DIFFICULTY = "Codebreaker_Difficulty";
        public static readonly string ANSWER_REVEALED = "Codebreaker_Answer_Revealed";
    }
}
