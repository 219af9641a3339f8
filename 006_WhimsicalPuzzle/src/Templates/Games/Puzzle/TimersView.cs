/*
 * Counts whole seconds of play and keeps a best time per game type in PlayerPrefs under
 * "prefKey_gameTypeName". After Initialize, the count starts at the first PuzzlePieceDragStarted
 * event and stops at PlayStateEnded, which also saves a new best. Both hooks live on
 * EventManager.instance, and Dispose removes them along with any running timer, so it is safe to
 * reach from several paths.
 */
using Advent.Core;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Templates.Games.Puzzle
{
    public class TimersView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _bestTimeTxt;

        [SerializeField]
        private TextMeshProUGUI _currentTimeTxt;

        /// <summary>
        /// Seconds; a best time of 0 means none is stored, which is also what GetInt returns for a
        /// missing key.
        /// </summary>
        protected int _bestTime;
        protected int _currentTime;

        protected Coroutine _timerCo;

        protected string _gamePrefKey;
        protected string _gameTypeName;

        protected bool _isPaused;

        protected string GetPrefKey()
        {
            return $"{_gamePrefKey}_{_gameTypeName}";
        }

        public string BestTime
        {
            get
            {
                return GetTimerMask(_bestTime);
            }
        }

        public string CurrentTime
        {
            get
            {
                return GetTimerMask(_currentTime);
            }
        }

        protected virtual void Awake()
        {
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.PlayStateEnded, OnGameEnded);
            EventManager.instance.AddEventListener(TemplatePuzzleEvents.PuzzlePieceDragStarted, OnStartTimer);
        }

        protected virtual void OnStartTimer(object e)
        {
            _timerCo = StartCoroutine(TimerCoroutine());
            // Unhooking here keeps later drags from starting more timer coroutines.
            EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.PuzzlePieceDragStarted, OnStartTimer);
        }

        public virtual void Initialize(string gamePrefKey, string gameTypeName)
        {
            _gamePrefKey = gamePrefKey;
            _gameTypeName = gameTypeName;
            // Each round starts from zero with the timer hooked again, as the last game end
            // unhooked it.
            Dispose();
            Awake();
            _currentTime = 0;
            _bestTime = PlayerPrefs.GetInt(GetPrefKey());

            if (_bestTimeTxt != null) _bestTimeTxt.text = GetTimerMask(_bestTime);
            _currentTimeTxt.text = GetTimerMask(_currentTime);
        }

        /// <summary>
        /// Lower is better: with best 90 and current 75, 75 is saved. A stored 0 is treated as no
        /// record and is always overwritten.
        /// </summary>
        public virtual void OnGameEnded(object e)
        {
            if (_bestTime == 0 || _currentTime < _bestTime)
            {
                PlayerPrefs.SetInt(GetPrefKey(), _currentTime);
                _bestTime = _currentTime;
            }

            Dispose();
        }

        public virtual void Dispose()
        {
            EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.PuzzlePieceDragStarted, OnStartTimer);
            EventManager.instance.RemoveEventListener(TemplatePuzzleEvents.PlayStateEnded, OnGameEnded);

            if (_timerCo != null)
            {
                StopCoroutine(_timerCo);
                _timerCo = null;
            }
        }

        /// <summary>
        /// Ticks once per second; a paused second is waited out but not counted.
        /// </summary>
        protected virtual IEnumerator TimerCoroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                if (!_isPaused)
                {
                    _currentTime++;
                    _currentTimeTxt.text = GetTimerMask(_currentTime);
                }
            }
        }

        /// <summary>
        /// Pads each part to two digits without capping minutes: 125 gives "02:05", and 3725 gives
        /// "62:05".
        /// </summary>
        protected virtual string GetTimerMask(int time)
        {
            int mins = time / 60;
            int secs = time % 60;

            return $"{(mins < 10 ? $"0{mins}" : mins.ToString())}:{(secs < 10 ? $"0{secs}" : secs.ToString())}";
        }

        /// <summary>
        /// Leaves no callbacks into a destroyed view on the shared EventManager.instance.
        /// </summary>
        protected virtual void OnDestroy()
        {
            Dispose();
        }
    }
}
