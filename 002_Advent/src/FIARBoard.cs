using System.Collections.Generic;

/// <summary>
/// The displayed board (6 rows by 7 columns): where each checker landed and whether a side has
/// four in a row, horizontally, vertically or on either diagonal.
/// </summary>
public class FIARBoard
{
    public const int Rows = 6;
    public const int Columns = 7;
    private const int Connect = 4;

    // 0 empty, 1 player 1, 2 player 2; indexed [row, col] with row 0 at the bottom.
    private readonly int[,] cells = new int[Rows, Columns];
    private GridPos lastGridPos;

    /// <summary>
    /// The checkers of every winning line found by the last Result call.
    /// </summary>
    public List<GridPos> WinningPieces = new List<GridPos>();

    public void UpdateBoard(int col, bool isPlayer1)
    {
        for (int row = 0; row < Rows; row++)
        {
            if (cells[row, col] == 0)
            {
                cells[row, col] = isPlayer1 ? 1 : 2;
                lastGridPos = new GridPos(row, col);
                return;
            }
        }
    }

    public GridPos RetrieveLastGridpos()
    {
        return lastGridPos;
    }

    public bool Result(bool isPlayer1)
    {
        int side = isPlayer1 ? 1 : 2;
        int[,] directions = { { 0, 1 }, { 1, 0 }, { 1, 1 }, { 1, -1 } };
        WinningPieces.Clear();

        for (int row = 0; row < Rows; row++)
        {
            for (int col = 0; col < Columns; col++)
            {
                for (int d = 0; d < 4; d++)
                {
                    int dr = directions[d, 0];
                    int dc = directions[d, 1];
                    int endRow = row + dr * (Connect - 1);
                    int endCol = col + dc * (Connect - 1);
                    if (endRow < 0 || endRow >= Rows || endCol < 0 || endCol >= Columns)
                    {
                        continue;
                    }

                    bool line = true;
                    for (int k = 0; k < Connect && line; k++)
                    {
                        line = cells[row + dr * k, col + dc * k] == side;
                    }

                    if (!line)
                    {
                        continue;
                    }

                    for (int k = 0; k < Connect; k++)
                    {
                        GridPos pos = new GridPos(row + dr * k, col + dc * k);
                        if (!WinningPieces.Contains(pos))
                        {
                            WinningPieces.Add(pos);
                        }
                    }
                }
            }
        }

        return WinningPieces.Count > 0;
    }
}
