/*
 * Spawns and removes pieces in the editor, keeping the piece controller's tans list in step with
 * what is in the scene. Single adds and removes raise OnLevelPieceCountChanged once each. Batch
 * operations set the static eventsBlocked flag so the per-piece events are dropped, then fire once
 * at the end. LoadNewPiecesFromLevelData calls RemoveAllPieces, which clears the flag and fires
 * its own event. So a load notifies listeners twice: once after the clear and once after the new
 * pieces are placed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Tangrams {
    /// <summary>
    /// Handles the tan pool and actively spawned tan control from an editor context
    /// </summary>
    public class TangramEditorPieceManager : MonoBehaviour {
        /// <summary>
        /// Set in Awake, so the last instance to wake is the one referenced.
        /// </summary>
        public static TangramEditorPieceManager instance;

        public TangramPieceController pieceController;

        /// <summary>
        /// Fixed layout used by AddTangram: one key, position and rotation per piece to spawn.
        /// </summary>
        public TangramGroupKey[] tangramGroupEntries;

        public static event Action OnLevelPieceCountChanged;

        private void Awake() {
            instance = this;
        }

        public void AddPiece(string key) {
            var tan = pieceController.tanPoolManager.GetTanFromPool(key);

            // The pool manager returns null for an unknown key, so nothing is added and no event
            // fires.
            if (!tan) {
                return;
            }

            pieceController.tans.Add(tan);
            // A single added piece starts at the world origin with no rotation.
            tan.transform.position = Vector3.zero;
            tan.transform.rotation = Quaternion.identity;
            FireEvent(OnLevelPieceCountChanged);
        }

        /// <summary>
        /// Static, so it is shared by all instances and FireEvent can check it.
        /// </summary>
        private static bool eventsBlocked;

        public void AddTangram() {
            eventsBlocked = true;

            // Pre-defined arrangement spawning from keys and transform
            foreach (var newKey in tangramGroupEntries) {
                // Keys with no matching pool are skipped, so the group can spawn fewer pieces than
                // it has entries.
                var tan = pieceController.tanPoolManager.GetTanFromPool(newKey.key);

                if (!tan) {
                    continue;
                }

                pieceController.tans.Add(tan);
                tan.transform.position = newKey.position;
                tan.transform.rotation = newKey.rotation;
            }


            eventsBlocked = false;
            FireEvent(OnLevelPieceCountChanged);
        }

        public void RemovePiece(Tan tan) {
            // The input state machine is reset before the piece is returned to the pool and
            // dropped from the list.
            TangramInputController.instance.ResetStateMachine();
            tan.ReturnToPool();
            pieceController.tans.Remove(tan);
            FireEvent(OnLevelPieceCountChanged);
        }

        public void RemoveAllPieces() {
            var tans = pieceController.tans;

            eventsBlocked = true;

            // Iterate until all pieces have been returned to the pool
            while (tans.Count > 0) {
                // RemovePiece takes the piece out of this same list, so the loop always removes
                // index 0 until the list is empty.
                RemovePiece(tans[0]);
            }

            eventsBlocked = false;
            FireEvent(OnLevelPieceCountChanged);
        }

        public void LoadNewPiecesFromLevelData(List<TangramLevel.TanNotation> tanNotations) {
            eventsBlocked = true;

            RemoveAllPieces();

            foreach (var tanNotation in tanNotations) {
                var tan = pieceController.tanPoolManager.GetTanFromPool(tanNotation.name);

                if (!tan) {
                    continue;
                }

                pieceController.tans.Add(tan);

                // Spawned pieces come back unflipped from the pool manager, so one Flip gives the
                // saved flipped state.
                if (tanNotation.flipped) {
                    tan.Flip();

                }

                tan.transform.position = tanNotation.position;
                // Rotation is stored as a single z angle in degrees.
                tan.transform.rotation = Quaternion.Euler(0, 0, tanNotation.rotation);
            }

            eventsBlocked = false;
            FireEvent(OnLevelPieceCountChanged);
        }

        /// <summary>
        /// Drops the event entirely while blocked; it is not queued for later.
        /// </summary>
        private static void FireEvent(Action action) {
            if (eventsBlocked) {
                return;
            }

            action?.Invoke();
        }

        [Serializable]
        public struct TangramGroupKey {
            public string key;
            public Vector3 position;
            public Quaternion rotation;
        }
    }
}
