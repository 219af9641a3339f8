/*
 * Stopwatch for a level. It starts stopped. While started, Update adds frame time to elapsedTime
 * and writes it as mm:ss. Stopping freezes both the count and the text. UpdateTimer shifts the
 * count without redrawing, ResetTimer zeroes and redraws, and Show and Hide only toggle the parent
 * object.
 */
using UnityEngine;
using TMPro;

namespace OtterGame
{
    public class Timer : MonoBehaviour
    {
        public GameObject timerParent;
        public TMP_Text timerText;
        
        private float elapsedTime;
        private bool stopTimer = true;
        
        public bool IsTimerStopped
        {
            get
            {
                return stopTimer;
            }
        }
        
        public float CurrentTime
        {
            get 
            { 
                return elapsedTime; 
            }
        }
        
        public void ShowTimer()
        {
            timerParent.SetActive(true);
        }
        
        public void HideTimer()
        {
            timerParent.SetActive(false);
        }
        
        public void UpdateTimer(float time)
        {
            // Clamped at zero, e.g. 3 s plus -5 gives 0. The text catches up on the next running
            // Update.
            elapsedTime = Mathf.Clamp(elapsedTime + time, 0, int.MaxValue);
        }

        public void StopTimer()
        {
            stopTimer = true;
        }
        
        public void StartTimer()
        {
            stopTimer = false;
        }
        
        public void ResetTimer()
        {
            elapsedTime = 0;
            // Convert time to minutes:seconds format
            int minutes = Mathf.FloorToInt(elapsedTime / 60);
            int seconds = Mathf.FloorToInt(elapsedTime % 60);
            timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
        }

        private void Update()
        {
            if(stopTimer)
                return;
            
            // Update the timer
            elapsedTime += Time.deltaTime;
            
            // Convert time to minutes:seconds format
            int minutes = Mathf.FloorToInt(elapsedTime / 60);
            // e.g. 125.7 s gives 2 minutes and 5 seconds, shown as "02:05". Past 99 minutes the
            // minutes field grows beyond two digits.
            int seconds = Mathf.FloorToInt(elapsedTime % 60);
            timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
        }
    }
}
