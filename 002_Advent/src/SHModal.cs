/*
 * Collects the ScavengerHuntUI components found under each item container, for callers that fill
 * in the modal's hunt entries.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using Advent.Core;

public class SHModal : MonoBehaviour
{
    public List<GameObject> itemsContainers;

    public TextMeshProUGUI titleText;

    public Button exitButton, aboutButton;

    public List<ScavengerHuntUI> GetScavengerHuntUI()
    {
        List<ScavengerHuntUI> shUIList = new List<ScavengerHuntUI>();
        foreach (GameObject g in itemsContainers)
        {
            // The true argument also picks up components on inactive children. The results keep
            // the order of the containers.
            ScavengerHuntUI[] d = g.GetComponentsInChildren<ScavengerHuntUI>(true);
            shUIList.AddRange(d);
        }
        return shUIList;
    }

    
}
