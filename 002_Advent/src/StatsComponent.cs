/*
 * Tracks played and won counts for each game in PlayerPrefs. Keys use the game name with ".txt"
 * removed, so "level.txt" uses "level.played" and "level.won".
 */
using UnityEngine;

public class StatsComponent : MonoBehaviour
{
    string _gameId(string game)
    {
        return game.Replace(".txt","");
    }

    public int GetGamesPlayed(string game)
    {
        return PlayerPrefs.GetInt(_gameId(game) + ".played", 0);
    }

    public int GetGamesWon(string game)
    {
        return PlayerPrefs.GetInt(_gameId(game) + ".won", 0);
    }

    public void IncrementGamesWon(string game)
    {
        int won = GetGamesWon(game);
        int played = GetGamesPlayed(game);
        // Keeps won from exceeding played: with 5 played and 5 won, won is capped to 4 and then
        // stored as 5.
        if (won >= played)
        {
            won = played-1;
        }
        PlayerPrefs.SetInt(_gameId(game) + ".won", won + 1);
    }

    public void IncrementGamesPlayed(string game)
    {
        int played = GetGamesPlayed(game);
        PlayerPrefs.SetInt(_gameId(game) + ".played", played+1);
    }

    public void ResetGame(string game)
    {
        PlayerPrefs.DeleteKey(_gameId(game) + ".played");
        PlayerPrefs.DeleteKey(_gameId(game) + ".won");
    }
}
