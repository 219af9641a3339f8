/*
 * Shows one randomly chosen animal from the list and hides the rest when the object wakes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Builder.Tree
{
    public class TreeBuilderAnimalsManager : MonoBehaviour
    {
        [Header("References")]
        [SerializeField]
        private List<TreeBuilderAnimal> animals = new List<TreeBuilderAnimal>();

        void Awake()
        {
            for (int animalIndex = 0; animalIndex < animals.Count; animalIndex++)
            {
                animals[animalIndex].gameObject.SetActive(false);
            }

            // The int Random.Range excludes its upper bound, so each index from 0 to Count-1 is
            // equally likely. The list needs at least one entry.
            int activeAnimalIndex = Random.Range(0, animals.Count);
            animals[activeAnimalIndex].gameObject.SetActive(true);
        }
    }
}
