/// <summary>
/// A cell of the Four in a Row board: row 0 is the bottom row, col 0 the leftmost column.
/// </summary>
public struct GridPos
{
    public int row;
    public int col;

    public GridPos(int row, int col)
    {
        this.row = row;
        this.col = col;
    }
}
