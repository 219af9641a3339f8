/*
 * Animator state behaviour that sets a named trigger once, after a random delay counted from
 * entering its state, and clears it again on exit.
 */
using UnityEngine;

namespace Advent.Games.FishingGame
{
	public class RandomDelayTrigger : StateMachineBehaviour
	{
		[SerializeField] private string triggerName = "PlayWaiting";
		[SerializeField] private float minDelay = 2.0f;
		[SerializeField] private float maxDelay = 5.0f;

		private int triggerHash;
		private float timer;
		private bool fired;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Hashed on entry so that OnStateExit resets the same trigger that was set.
			triggerHash = Animator.StringToHash(triggerName);
			timer = Random.Range(minDelay, maxDelay);
			fired = false;
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(fired)
				return;

			timer -= Time.deltaTime;
			if(timer <= 0f)
			{
				animator.SetTrigger(triggerHash);
				// Fires once per entry; re-entering the state rearms the timer.
				fired = true;
			}
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Clear it in case it hasn't been consumed.
			animator.ResetTrigger(triggerHash);
		}
	}
}
