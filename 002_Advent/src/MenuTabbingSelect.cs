/*
 * Adds keyboard navigation: Tab cycles selection through a fixed list of UI objects and Return
 * triggers the enter button when allowed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuTabbingSelect : MonoBehaviour
{
    public bool allowEnterButton;
    public List<GameObject> selectableUIObjects;
    public Button enterButton;

    /// <summary>
    /// Starts at -1 so the first Tab selects element 0; from the last element it wraps, e.g. with 3
    /// objects index 2 steps to 3, then back to 0.
    /// </summary>
    int currentlySelectedIndex = -1;
    void Update()
    {
        //tab key
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            currentlySelectedIndex++;

            if (currentlySelectedIndex >= selectableUIObjects.Count)
            {
                currentlySelectedIndex = 0;
            }
            EventSystem.current.SetSelectedGameObject(selectableUIObjects[currentlySelectedIndex]);
        }

        if(Input.GetKeyDown(KeyCode.Return) && enterButton.interactable)
        {
            if (allowEnterButton)
            {
                enterButton.onClick.Invoke();
            }
        }

    }

    public void SetTabViaSelection(GameObject invokingObject)
    {
        currentlySelectedIndex = selectableUIObjects.IndexOf(invokingObject);
    }
}
