/*
 * Lets the player remove a game piece by clicking it while this power-up is active. Update turns
 * each click into a point query against 2D colliders. A coroutine plays the piece's out animation,
 * waits for it to finish, and only then removes the piece through the game manager and marks the
 * power-up as used and deactivated.
 */
using System.Collections;
using UnityEngine;

namespace Advent.Games.SantaDrop
{
    public class DestroyOnePowerup : Powerup
    {
        private void Update()
        {
            if (isActive)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    // A zero direction makes the raycast a point test, so it returns every
                    // collider under the cursor. Each enabled piece among them gets its own
                    // removal coroutine.
                    RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(mousePos.x, mousePos.y), Vector2.zero);
                    foreach (RaycastHit2D hit in hits)
                    {
                        GamePiece gamePiece = hit.collider.gameObject.GetComponent<GamePiece>();
                        if (gamePiece != null && gamePiece.Disabled == false)
                        {
                            StartCoroutine(RemoveGamePiece(gamePiece));
                        }
                    }
                }
            }
        }

        private IEnumerator RemoveGamePiece(GamePiece gp)
        {
            gp.StartCombineAnimation();

            // Piece types are zero-based but the clip names start at 1, so Type 0 looks up
            // "Piece1_Out".
            string targetAnimationName = $"Piece{gp.Type + 1}_Out";

            var clip = gp.FindAnimation(gp.MyAnimatior, targetAnimationName);

            // Removal waits for the clip's length so the piece is not taken out of the game
            // mid-animation.
            yield return new WaitForSeconds(clip.length);

            gameManager.RemoveGamePiece(gp);

            OnPowerupUsed();

            DeactivatePowerup?.Invoke();
        }
    }
}
