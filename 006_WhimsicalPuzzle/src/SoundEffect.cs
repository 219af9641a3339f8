using System.Runtime.ConstrainedExecution;
using UnityEngine;
using Advent.Core;

/* Enum to keep track of sound effects (and their respective track in audio array) */
public enum SoundEffect
{
    /// <summary>
    /// Each value is the index of its sound in the audio array.
    /// </summary>
    Click = 0,
    Deal = 1,
    MoveCard = 2,
    Shuffle = 3,
    Win = 4,
    Loss = 5,
    NewGame = 6,
    Undo = 7,
    Redo = 8,
    MoveCardFail = 9,
    Hint = 10
}
