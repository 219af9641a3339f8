/*
 * Target whose Awake neither subscribes to end-game nor hides its renderer and collider.
 */
namespace Advent.Games.SnowballFight
{
    public class TargetBackground : Target
    {
        protected override void Awake()
        {
        }
    }
}
