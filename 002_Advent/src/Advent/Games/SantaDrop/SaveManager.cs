/*
 * Stores a single SantaDrop game snapshot as JSON under one PlayerPrefs key, so each save replaces
 * the last. LoadGame returns null when the key is absent. GameSaveData builds its piece list from
 * live GamePiece objects and stores the held piece, found by its tag, only as a type. The score
 * and progress fields are left for the caller to fill.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Advent.Games.SantaDrop
{
    public class SaveManager
    {
        public void SaveGame(GameSaveData saveData)
        {
            string json = JsonUtility.ToJson(saveData);
            PlayerPrefs.SetString("SantaDropSave", json);
        }

        public GameSaveData LoadGame()
        {
            if (PlayerPrefs.HasKey("SantaDropSave"))
            {
                string json = PlayerPrefs.GetString("SantaDropSave");
                return JsonUtility.FromJson<GameSaveData>(json);
            }

            // if there is no save game data found return null to let the game manager know to start a new game
            return null;
        }

        /// <summary>
        /// Once the key is deleted, LoadGame returns null until the next save.
        /// </summary>
        public void ClearSave() => PlayerPrefs.DeleteKey("SantaDropSave");
    }

    public class GameSaveData
    {
        public int score;
        public int santas;
        public List<GamePieceSaveData> gamePieces;
        public int currentlyHeldPieceType;
        public int nextPieceType;
        public int currentBiggestFruitSpawn;
        public int freePieceProgress;
        public int destroyOneProgress;

        /// <summary>
        /// Only gamePieces and currentlyHeldPieceType are set here, and every other field stays 0.
        /// If no piece carries the tag, the held type stays 0; if several do, the last one wins.
        /// </summary>
        public GameSaveData(List<GamePiece> gamePieces)
        {
            this.gamePieces = new List<GamePieceSaveData>();
            foreach (GamePiece gamePiece in gamePieces)
            {
                // the currently held piece is tagged differently, so we want to save it differently
                if (gamePiece.tag == "TaggedObject")
                    currentlyHeldPieceType = gamePiece.Type;
                else
                    this.gamePieces.Add(new GamePieceSaveData(gamePiece.Type, gamePiece.transform.position, gamePiece.transform.localRotation));
            }
        }
    }

    [System.Serializable]
    public class GamePieceSaveData
    {
        public int type;
        public Vector3 position;
        public Quaternion rotation;
        
        public GamePieceSaveData(int type, Vector3 position, Quaternion rotation)
        {
            this.type = type;
            this.position = position;
            this.rotation = rotation;
        }
    }
}
