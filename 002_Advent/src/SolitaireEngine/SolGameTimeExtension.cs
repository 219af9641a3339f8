/// <summary>
/// game.Time: the seconds played. An extension property, so that inside game classes the plain
/// name Time still means UnityEngine.Time.
/// </summary>
public static class SolGameTimeExtension
{
    extension(SolitaireEngine.SolGame game)
    {
        public float Time => game.ElapsedTime;
    }
}
