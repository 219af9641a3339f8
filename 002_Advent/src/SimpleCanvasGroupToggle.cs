/*
 * Shows exactly one object from a set: every listed object is deactivated, then the given one is
 * activated.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleCanvasGroupToggle : MonoBehaviour {

    public List<GameObject> canvasGroups;
    public void ToggleCanvasGroups (GameObject OnGroup) {

        foreach (GameObject cg in canvasGroups) {
            cg.SetActive (false);
        }

        OnGroup.SetActive (true);
    }
}
