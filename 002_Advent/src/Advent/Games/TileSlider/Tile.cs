using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Advent.Games.TileSlider
{
    public class Tile : MonoBehaviour
    {
        public int tileNumber;

        private Vector3 pieceLocation;

        //piece animation

        [SerializeField]
        private float outerRadius; //radius from the center

        [SerializeField]
        private float timeToOuterRadius; //time it takes to walk from its home position to the circle

        [SerializeField]
        private float rotationSpeed; //speed in which is spins around the circle
        
        [SerializeField]
        private float timeToSolve; //time it takes the put the piece back into its spot

        [SerializeField]
        private float timeBetweenPiecesMultiplier; //the times between the solve animation

        [SerializeField]
        private bool solveInOrder; //should walk back to its spot in order
        [SerializeField]
        private bool solveAtRandom; //should walk back to its spot at random
        [SerializeField]
        private bool spiralInward; //should the piece makes its way closer to the center as it spins

        [SerializeField]
        private float spiralSpeed; //determines the speed in which the piece makes its way to the center

        public void Move(Vector3 pos)
        {
            // Every Move counts as a player move and marks one tile in motion until it arrives.
            Controller.numberOfMoves++;

            Controller.canMoveCounter++;

            pieceLocation = pos;

            StartCoroutine (MoveToLocation());
        }

        IEnumerator MoveToLocation()
        {
            while (transform.position != pieceLocation)
            {
                // Speed is board size over move time, so a slide across the whole board takes
                // pieceMoveTime seconds.
                transform.position = Vector3.MoveTowards(transform.position, pieceLocation, (Controller.scaledBoardSize/Controller.pieceMoveTime)* Time.deltaTime);

                yield return new WaitForEndOfFrame();
            }

            // Another move or the hint waits until this counter is back to zero.
            Controller.canMoveCounter--;
        }

        public void CallShake()
        {
            StartCoroutine (Shake (2));
        }

        /// <summary>
        /// Each shake nudges right, left twice as long, then right again, and snaps to
        /// pieceLocation to cancel frame-rate drift.
        /// </summary>
        IEnumerator Shake(int shakes)
        {
            while (shakes > 0)
            {
                float counter = 0.05f;
                while (counter > 0)
                {
                    counter -= Time.deltaTime;
                    transform.position += Vector3.right * Time.deltaTime;
            
                    yield return new WaitForEndOfFrame();
                }

                counter = 0.1f;
                while (counter > 0)
                {
                    counter -= Time.deltaTime;
                    transform.position += Vector3.left * Time.deltaTime;
            
                    yield return new WaitForEndOfFrame();
                }

                counter = 0.05f;
                while (counter > 0)
                {
                    counter -= Time.deltaTime;
                    transform.position += Vector3.right * Time.deltaTime;
            
                    yield return new WaitForEndOfFrame();
                }

                transform.position = pieceLocation;
                
                shakes--;
            }
        }

        public void MagicSolve(Transform finalDestination)
        {
            StartCoroutine (Magic(finalDestination));
        }

        /// <summary>
        /// Flies out to a random point on a circle of outerRadius, orbits, then settles on
        /// finalDestination.
        /// </summary>
        IEnumerator Magic(Transform finalDestination)
        {
            // place the tile at a random point of a circle
            Vector3 centerPoint = Vector3.zero;

            float radian = Random.Range (0, 360) * Mathf.Deg2Rad;
            
            Vector3 targetDestination = new Vector3 (Mathf.Cos (radian), Mathf.Sin (radian), 0).normalized * outerRadius + centerPoint;
            
            transform.DOMove (targetDestination, timeToOuterRadius);

            yield return new WaitForSeconds (timeToOuterRadius);

            float timeToSpin = 1;

            if (solveAtRandom)
            {
                timeToSpin = Random.Range (0.25f, 3f);
            }

            // Checked after solveAtRandom, so with both set the in-order delay wins; e.g.
            // multiplier 3, 3 rows, tile 2 gives 3 seconds.
            if (solveInOrder)
            {
                timeToSpin = timeBetweenPiecesMultiplier / Controller.numberOfRows * (tileNumber + 1);
            }

            while (timeToSpin > 0)
            {
                //activate the spinning
                transform.RotateAround (centerPoint, Vector3.forward, rotationSpeed * Time.deltaTime);
                // RotateAround also turns the tile; resetting keeps the picture upright while it
                // orbits.
                transform.localRotation = Quaternion.identity;

                //move toward center or not
                if ((transform.position - centerPoint).magnitude > (finalDestination.position-centerPoint).magnitude && spiralInward)
                {
                    transform.position = Vector3.MoveTowards (transform.position, centerPoint, spiralSpeed * Time.deltaTime);
                }
                
                yield return new WaitForEndOfFrame();
                timeToSpin -= Time.deltaTime;
            }

            transform.DOMove (finalDestination.position, timeToSolve);

            yield return new WaitForSeconds (timeToSolve);
        }
    }
}
