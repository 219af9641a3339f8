/*
 * Keeps the move count, the running time and the level's best score, and writes each to its label
 * when that label is assigned. The timer is stored as a start time derived from Time.time, so
 * StartTimer and SetTime can resume from an earlier elapsed time.
 */
using System;
using TMPro;
using UnityEngine;

namespace Advent.Games.Klotski
{
    public class Stats : MonoBehaviour
    {
        private static Stats stats;
        public static Stats instance => stats;

        public TextMeshProUGUI MoveCounter;
        public TextMeshProUGUI TimeCounter;
        public TextMeshProUGUI BestScore;

        private bool isRunning = false;

        private float startTime;
        private float elapsedTime;
        private int moves;
        private int currentLevelBestScore;

        void Awake()
        {
            stats = this;
        }

        public int GetBestScore()
        {
            return currentLevelBestScore;
        }

        public void SetBestScore(int count)
        {
            if (BestScore != null)
            {
                BestScore.text = count.ToString();
            }

            currentLevelBestScore = count;
        }

        public void UpdateMoveCounter(int moves)
        {
            if (MoveCounter != null)
            {
                MoveCounter.text = moves.ToString();
            }
        }

        public void UpdateTimeCounter(float time)
        {
            if (TimeCounter != null)
            {
                TimeCounter.text = GetFormattedTime();
            }
        }

        public int GetMoveCount()
        {
            return moves;
        }

        public string GetFormattedTime()
        {
            // Minutes are total minutes, not wrapped at the hour: 125 seconds shows 02:05 and 3700
            // seconds shows 61:40.
            TimeSpan time = TimeSpan.FromSeconds(elapsedTime);
            return string.Format("{0:00}:{1:00}", (int)time.TotalMinutes, time.Seconds);
        }

        public float GetUnformattedTime()
        {
            return elapsedTime;
        }

        public void SetTime(float time)
        {
            // Loading 30 seconds at Time.time 100 sets startTime to 70, so once the timer runs,
            // Update at Time.time 105 reports 35.
            startTime = Time.time - time;  // Adjust startTime to include the loaded time
            elapsedTime = time;
            UpdateTimeCounter(elapsedTime);
        }

        public void SetMoveCount(int moveCount)
        {
            this.moves = moveCount;
            UpdateMoveCounter(moves);
        }

        void Update()
        {
            if (isRunning)
            {
                // Recomputed from startTime each frame; stopping freezes elapsedTime, and
                // StartTimer rebases startTime so the paused interval is not counted.
                elapsedTime = Time.time - startTime;
                UpdateTimeCounter(elapsedTime);
            }
        }

        public void ResetStats()
        {
            moves = 0;
            elapsedTime = 0f;
            startTime = 0f;
            UpdateMoveCounter(moves);
            UpdateTimeCounter(elapsedTime);
            // Resetting also stops the timer, so StartTimer must be called again.
            isRunning = false;
        }

        public void AddMove()
        {
            moves++;
            UpdateMoveCounter(moves);
        }

        public void StartTimer()
        {
            // Counts on from the current elapsed time: zero after ResetStats, the saved time
            // after SetTime.
            startTime = Time.time - elapsedTime;
            isRunning = true;
        }

        public void StopTimer()
        {
            isRunning = false;
        }
    }
}
