using System.Collections;
using UnityEngine;

namespace Advent.Games.SnowballFight
{
    /// <summary>
    /// Once shown, a present stays until it is hit or the game ends; the loop never hides it or
    /// releases its location.
    /// </summary>
    public class Target_Present : Target
    {
        protected override IEnumerator LogicLoop(float showDelay = 0)
        {
            // we prevent multiple presets showing up at the same time
            location?.Reserve();

            // first we wait to start
            yield return new WaitForSeconds(showDelay);

            // then we show
            yield return StartCoroutine(Show());
        }

        protected override void OnHitByPlayerSnowball(SnowBallPlayer snowBallPlayer)
        {
            // The base handler scores and destroys the snowball; Hide then releases the location.
            base.OnHitByPlayerSnowball(snowBallPlayer);
            StartCoroutine(Hide());
        }
    }
}
