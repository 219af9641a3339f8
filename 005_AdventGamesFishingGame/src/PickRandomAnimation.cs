/*
 * Animator state behaviour that, once per entry into its state, waits a random delay and then
 * jumps to one randomly chosen named state on the same layer, skipping the jump if the
 * WaitingForFishBite bool is set.
 */
using UnityEngine;

namespace Advent.Games.FishingGame
{
	public class PickRandomAnimation : StateMachineBehaviour
	{
		private static readonly int WaitingForFishBiteHash = Animator.StringToHash("WaitingForFishBite");

		[SerializeField] private string[] stateNames = new string[0];
		[SerializeField] private float minDelay = 2.0f;
		[SerializeField] private float maxDelay = 5.0f;

		private float m_Timer;
		private bool m_Fired;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			m_Timer = Random.Range(minDelay, maxDelay);
			m_Fired = false;
		}

		public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if(m_Fired || stateNames.Length == 0)
				return;

			m_Timer -= Time.deltaTime;
			if(m_Timer <= 0.0f)
			{
				// The flag is set even when the bool blocks the jump, so there is no retry until
				// the state is entered again.
				m_Fired = true;
				int index = Random.Range(0, stateNames.Length);
				string state = stateNames[index];

				if(animator.GetBool(WaitingForFishBiteHash) == false)
					animator.Play(state, layerIndex);
			}
		}
	}
}
