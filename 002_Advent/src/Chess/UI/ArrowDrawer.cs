/*
 * Draws hint arrows as stretched sprites, each a new child GameObject of this component. The list
 * lets ClearArrow remove one arrow and ClearAllArrows remove all. Endpoints are read from BoardUI
 * world positions once, when the arrow is drawn.
 */
using System.Collections.Generic;
using Chess.Core;
using Chess.Game;
using UnityEngine;

namespace Chess.UI
{
    /// <summary>
    /// Draws arrows between squares (the hint) as a sprite stretched from the start square's centre
    /// to the target square's.
    /// </summary>
    public class ArrowDrawer : MonoBehaviour
    {
        [SerializeField] BoardUI boardUI;
        [SerializeField] Sprite arrowSprite;
        [SerializeField] float arrowWidth = 0.2f;

        readonly List<GameObject> arrows = new List<GameObject> ();

        public GameObject DrawArrow (Color colour, int startSquare, int targetSquare)
        {
            // Uses the assigned BoardUI, or else the one on GameManager.Instance.
            BoardUI board = boardUI != null ? boardUI : GameManager.Instance.boardUI;
            Vector3 start = board.GetSquarePosition (startSquare);
            Vector3 target = board.GetSquarePosition (targetSquare);
            Vector3 direction = target - start;

            GameObject arrow = new GameObject ("Arrow " + BoardHelper.SquareNameFromIndex (startSquare) + BoardHelper.SquareNameFromIndex (targetSquare));
            arrow.transform.SetParent (transform, false);
            arrow.transform.position = (start + target) / 2 + Vector3.back;
            // Turns the sprite's x axis along the move. For a move straight up the screen, Atan2
            // gives 90 degrees.
            arrow.transform.rotation = Quaternion.AngleAxis (Mathf.Atan2 (direction.y, direction.x) * Mathf.Rad2Deg, Vector3.forward);
            // The x scale is the world distance between the two centres, for example 2 for a
            // two-rank move on an unscaled board.
            arrow.transform.localScale = new Vector3 (direction.magnitude, arrowWidth, 1);

            SpriteRenderer renderer = arrow.AddComponent<SpriteRenderer> ();
            renderer.sprite = arrowSprite;
            renderer.color = colour;
            // Sorts above the square (order 0) and piece (order 1) renderers that BoardUI creates.
            renderer.sortingOrder = 10;
            arrows.Add (arrow);
            return arrow;
        }

        public void ClearArrow (GameObject arrow)
        {
            arrows.Remove (arrow);
            Destroy (arrow);
        }

        public void ClearAllArrows ()
        {
            foreach (GameObject arrow in arrows) {
                Destroy (arrow);
            }
            arrows.Clear ();
        }
    }
}
