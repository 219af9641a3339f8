/*
 * Makes a fish sprite appear and vanish in an endless cycle of random hidden and shown times with
 * one-second fades; each cycle starts a fresh coroutine.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

namespace Advent.Games.FishingGame
{
	public class SwimmingFish : MonoBehaviour
	{
		public int minHideTime = 1;
		public int maxHideTime = 3;
		public int minShowTime = 2;
		public int maxShowTime = 4;

		private SpriteRenderer sr;

		void Start()
		{
			sr = gameObject.GetComponent<SpriteRenderer>();
			if(sr == null)
				sr = gameObject.AddComponent<SpriteRenderer>();
			setRandomFrame();
			StartCoroutine(ShowFish());
		}

		IEnumerator ShowFish()
		{
			// Integer Range excludes its upper bound, so + 1 makes maxHideTime reachable.
			float timeToHide = Random.Range(minHideTime, maxHideTime + 1);
			float timeToShow = Random.Range(minShowTime, maxShowTime + 1);

			yield return new WaitForSeconds(timeToHide);
			sr.DOFade(1f, 1);
			// The extra second covers the fade-in.
			yield return new WaitForSeconds(timeToShow + 1);
			sr.DOFade(0f, 1);
			StartCoroutine(ShowFish());
		}

		private void setRandomFrame()
		{
			var animator = GetComponent<Animator>();
			// Restarts the current state at a random point so fish do not animate in step.
			animator.Play(animator.GetCurrentAnimatorStateInfo(0).fullPathHash, -1, Random.Range(0f, 1f));
		}
	}
}
