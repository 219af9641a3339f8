/*
 * Announces a fish bite by dispatching the FishingGame_Fish_Bite event with no payload.
 */
using Advent.Core;
using Advent.Games.FishingGame;
using UnityEngine;

namespace Advent.Games.FishingGame
{
	public class SurfacingFish : MonoBehaviour
	{
		public void Bite()
		{
			EventManager.instance.DispatchEvent("FishingGame_Fish_Bite", null);
		}
	}
}
