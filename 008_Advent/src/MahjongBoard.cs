/// <summary>
/// Holds the chosen board index in one static field, zero by default.
/// </summary>
public static class MahjongBoard
{
    public static int Selection;
}
