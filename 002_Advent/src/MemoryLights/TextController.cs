/*
 * Shows the turn prompts and the streak counter. SetTurn toggles the watch and repeat objects only
 * for computer and player turns. Reset zeroes the streak and hides both prompts.
 */
using TMPro;
using UnityEngine;

namespace MemoryLights
{
    public class TextController : MonoBehaviour
    {
        public TextMeshProUGUI MovesText;
        public GameObject watchText;
        public GameObject repeatText;

        public void SetTurn(GameState state)
        {
            if (state == GameState.PlayerTurn)
            {
                watchText.SetActive(false);
                repeatText.SetActive(true);
                return;
            }
            if (state == GameState.ComputerTurn)
            {
                watchText.SetActive(true);
                repeatText.SetActive(false);
                return;
            }
        }

        public void SetMoves(int count)
        {
            // The "00" format pads to at least two digits: 7 shows "07", and 123 stays "123".
            MovesText.text = "Streak: " + count.ToString("00");
        }

        public void Reset()
        {
            SetMoves(0);
            watchText.SetActive(false);
            repeatText.SetActive(false);
        }
    }
}
