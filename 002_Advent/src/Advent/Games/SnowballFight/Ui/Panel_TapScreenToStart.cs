/*
 * Shows the tap-to-start prompt between games. It turns on when a new game is set up and off when
 * the game starts. Its subscriptions live in Awake and OnDestroy, not in enable and disable, so
 * they stay attached while the object is inactive. That is what lets OnNewGame switch it back on.
 */
using System;
using UnityEngine;

namespace Advent.Games.SnowballFight.Ui
{
    public class Panel_TapScreenToStart : MonoBehaviour
    {
        private void Awake()
        {
            SnowballFightManager.OnNewGame += SnowballFightManager_OnNewGame;
            SnowballFightManager.OnGameStarted += SnowballFightManager_OnGameStarted;
        }

        private void OnDestroy()
        {
            SnowballFightManager.OnNewGame -= SnowballFightManager_OnNewGame;
            SnowballFightManager.OnGameStarted -= SnowballFightManager_OnGameStarted;
        }

        private void SnowballFightManager_OnNewGame(int startingLives)
        {
            gameObject.SetActive(true);
        }

        private void SnowballFightManager_OnGameStarted(object sender, EventArgs e)
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets visibility directly from the manager's GameStarted flag instead of waiting for the
        /// next event.
        /// </summary>
        public void ResumeState()
        {
            if (SnowballFightManager.Instance.GameStarted)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }
}
