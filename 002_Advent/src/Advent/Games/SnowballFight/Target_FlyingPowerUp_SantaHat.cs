/*
 * Flying power-up that, when hit, hides, scores and asks the manager to freeze throwing for
 * freezeDuration seconds, passing itself along.
 */
using DG.Tweening;
using UnityEngine;

namespace Advent.Games.SnowballFight
{
    public class Target_FlyingPowerUp_SantaHat : Target_FlyingPowerUp
    {
        [SerializeField] private float freezeDuration = 5;
        public float FreezeDuration => freezeDuration;

        protected override void OnHitByPlayerSnowball(SnowBallPlayer snowBallPlayer)
        {
            // kill show tween if any
            showTween?.Kill(); 
            
            // we hide
            StartCoroutine(Hide());

            // update data
            SnowballFightManager.Instance.TargetHit(this);
            SnowballFightManager.Instance.IncrementScore(scoreReward);
            SnowballFightManager.Instance.FreezeThrowing(freezeDuration, this);
        }
    }
}
