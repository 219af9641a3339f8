/*
 * Shows the match count and elapsed time. The count updates from GameManager's match event, and
 * the timer is rewritten every frame as two-digit minutes and seconds.
 */
using TMPro;
using UnityEngine;

namespace Advent.Games.Mahjong
{
    public class Mahjong_GamePanel : MonoBehaviour
    {
        public TextMeshProUGUI Timer;
        public TextMeshProUGUI Matches;

        void Start()
        {
            GameManager.Instance.OnMatchEvent += AddMatch;
        }

        void AddMatch(int count)
        {
            Matches.text = count.ToString();
        }
        void Update()
        {
            Timer.text = GameManager.Instance.CurrentTime.Minutes.ToString("00") + ":" + GameManager.Instance.CurrentTime.Seconds.ToString("00");
        }
    }
}
