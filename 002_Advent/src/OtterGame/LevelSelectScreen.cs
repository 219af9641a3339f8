/*
 * Activates the level select screen first, then refreshes every active child tile so locks and
 * stars reflect the latest saved progress.
 */
using UnityEngine;

namespace OtterGame {
    public class LevelSelectScreen : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
            LevelSelectTile[] tiles = GetComponentsInChildren<LevelSelectTile>();

            foreach (LevelSelectTile tile in tiles)
                tile.Refresh();
        }
    }
}
