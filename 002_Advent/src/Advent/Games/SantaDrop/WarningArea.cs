/*
 * Each physics step checks whether any game piece other than the held one overlaps this object's
 * box. It raises OnWarningStart on the first overlapping step, OnWarningContinued on every step
 * after that, and OnWarningEnd once when the overlap clears. isWarningActive holds the state
 * between steps for this edge detection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Games.SantaDrop
{
    public class WarningArea : MonoBehaviour
    {
        public event Action OnWarningStart;
        public event Action OnWarningContinued;
        public event Action OnWarningEnd;
        
        private BoxCollider2D myCollider;
        private ContactFilter2D filter;
        
        /// <summary>
        /// This list is reused by every overlap query instead of allocating a new one each step.
        /// </summary>
        private List<Collider2D> gamePieceColliders = new List<Collider2D>();
        
        private bool isWarningActive;
        
        private void Start()
        {
            myCollider = GetComponent<BoxCollider2D>();
            if (myCollider == null)
                Debug.LogError("WarningArea requires a BoxCollider2D component.");
            
            isWarningActive = false;
        }

        private void FixedUpdate()
        {
            bool isOverlapping = CheckOverlap();
            if (isOverlapping)
            {
                if (!isWarningActive)
                {
                    isWarningActive = true;
                    OnWarningStart?.Invoke();
                }
                else
                    OnWarningContinued?.Invoke();
            }
            else
            {
                if (isWarningActive)
                {
                    isWarningActive = false;
                    OnWarningEnd?.Invoke();
                }
            }
        }

        private bool CheckOverlap()
        {
            // The box's offset, size and rotation are converted to world space so that the query
            // matches the collider as it is scaled and rotated in the scene.
            Vector2 center = transform.TransformPoint(myCollider.offset);
            Vector2 size = Vector2.Scale(myCollider.size, transform.lossyScale);
            float angle = transform.eulerAngles.z;

            Physics2D.OverlapBox(center, size, angle, filter, gamePieceColliders);
            
            // look for game pieces that have landed and are not part of the piece that is being held before saying there is an overlap
            foreach (var collider in gamePieceColliders)
                if (collider.GetComponent<GamePiece>() != null && !collider.CompareTag("TaggedObject"))
                    return true;
            
            return false;
        }
    }
}
