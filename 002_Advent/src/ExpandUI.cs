using UnityEngine;

/// <summary>
/// The collapsible side menu of a game scene. Games read whether it is open and open or close it
/// from code; the expanded panel is shown only while it is open.
/// </summary>
public class ExpandUI : MonoBehaviour
{
    [SerializeField] private GameObject expandedPanel;
    private bool isOpen;

    public bool IsOpen => isOpen;

    public void forceExpandUI(bool open)
    {
        isOpen = open;
        if (expandedPanel)
        {
            expandedPanel.SetActive(open);
        }
    }
}
