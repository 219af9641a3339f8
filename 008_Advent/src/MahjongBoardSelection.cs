/*
 * Writes a chosen board index into the static MahjongBoard.Selection.
 */
using UnityEngine;

public class MahjongBoardSelection : MonoBehaviour
{
    
    public void SetBoard(int selection)
    {
        MahjongBoard.Selection = selection;
    }

}
