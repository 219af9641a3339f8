/*
 * Assigns one random controller from Controllers to the attached Animator, once, in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SkiGame
{
    [RequireComponent(typeof(Animator))]
    public class RandomizeAnimatorController : MonoBehaviour
    {
        public List<RuntimeAnimatorController> Controllers;

        private void Awake()
        {
            SetRandomAnimatorController();
        }

        private void SetRandomAnimatorController()
        {
            // An empty list leaves the Animator's controller unchanged.
            if (!Controllers.Any()) return;

            int randomInd = Random.Range(0, Controllers.Count);
            var controller = Controllers[randomInd];
            // An unassigned or destroyed entry at the chosen index falls back to the first valid
            // controller, or null if there is none.
            if (!controller) controller = Controllers.FirstOrDefault(candidate => candidate);
            
            GetComponent<Animator>().runtimeAnimatorController = controller;
        }
    }
}
