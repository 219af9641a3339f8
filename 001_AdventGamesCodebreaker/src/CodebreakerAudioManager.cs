/*
 * Plays the piece-placement sound. While enabled, it listens for PIECE_SET, which a board row
 * raises each time a piece is placed, and plays its clip through the shared SFX player.
 */
using Advent.Core;
using UnityEngine;

namespace Advent.Games.Codebreaker
{
    public class CodebreakerAudioManager : MonoBehaviour
    {
        [SerializeField] AudioClip pieceSetClip;

        private void OnEnable()
        {
            EventManager.instance.AddEventListener(CodebreakerEvents.PIECE_SET, OnPieceSet);
        }
        private void OnDisable()
        {
            EventManager.instance.RemoveEventListener(CodebreakerEvents.PIECE_SET, OnPieceSet);
        }

        void OnPieceSet(object e)
        {
            SFXPlayer.instance.PlaySFXInterruptable(pieceSetClip);
        }
    }
}
