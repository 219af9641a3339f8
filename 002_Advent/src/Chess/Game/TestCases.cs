/*
 * Gives fixed entry points that each load one predefined chess position by passing a ChessTestCase
 * value to GameManager.LoadTestCase.
 */
using UnityEngine;

namespace Chess.Game {
    public class TestCases : MonoBehaviour {
        /// <summary>
        /// Each public parameterless method can be bound to a Unity event, such as a button click,
        /// from the inspector.
        /// </summary>
        public void LoadPromotionTestPosition() {
            GameManager.Instance.LoadTestCase(ChessTestCase.PawnPromotion);
        }

        public void LoadDoubleCheckTestPosition() {
            GameManager.Instance.LoadTestCase(ChessTestCase.DoubleCheck);
        }

        public void LoadWinInOneTestPosition() {
            GameManager.Instance.LoadTestCase(ChessTestCase.WinInOne);
        }

        public void LoadLoseInOneTestPosition() {
            GameManager.Instance.LoadTestCase(ChessTestCase.LoseInOne);
        }

        public void LoadStalemateInOneTestPosition() {
            GameManager.Instance.LoadTestCase(ChessTestCase.StalemateInOne);
        }

        public void LoadInsufficientMaterialInOneTestPosition() {
            GameManager.Instance.LoadTestCase(ChessTestCase.InsufficientMaterialInOne);
        }

        /// <summary>
        /// The Pvp methods pass their own enum values, and LoadTestCase decides how those setups
        /// differ from the ones above.
        /// </summary>
        public void LoadPvpWinInOneTestPosition() {
            GameManager.Instance.LoadTestCase(ChessTestCase.PvpWinInOne);
        }

        public void LoadPvpLoseInOneTestPosition() {
            GameManager.Instance.LoadTestCase(ChessTestCase.PvpLoseInOne);
        }

        public void LoadPvpStalemateInOneTestPosition() {
            GameManager.Instance.LoadTestCase(ChessTestCase.PvpStalemateInOne);
        }

        /// <summary>
        /// Like every loader here, this only forwards the value, and the position itself is built
        /// by LoadTestCase.
        /// </summary>
        public void LoadPvpInsufficientMaterialInOneTestPosition() {
            GameManager.Instance.LoadTestCase(ChessTestCase.PvpInsufficientMaterialInOne);
        }

    }
}
