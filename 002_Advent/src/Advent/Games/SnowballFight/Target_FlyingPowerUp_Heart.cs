/*
 * Flying power-up that, when hit, hides and adds chancesIncrement to the player's chances along
 * with the score.
 */
using DG.Tweening;
using UnityEngine;

namespace Advent.Games.SnowballFight
{
    public class Target_FlyingPowerUp_Heart : Target_FlyingPowerUp
    {
        [Header("Tweakables")]
        [SerializeField] private int chancesIncrement = 1;

        protected override void OnHitByPlayerSnowball(SnowBallPlayer snowBallPlayer)
        {
            // kill show tween if any
            showTween?.Kill(); 
            
            // we hide
            StartCoroutine(Hide());

            // update data
            SnowballFightManager.Instance.TargetHit(this);
            SnowballFightManager.Instance.IncrementScore(scoreReward);
            SnowballFightManager.Instance.IncrementChances(chancesIncrement);
        }
    }
}
