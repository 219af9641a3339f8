using UnityEngine;

/// <summary>
/// The collapsible in-game menu button: it opens and closes its menu panel. Games force it open
/// or shut (onboarding, pause) through forceExpandUI and read IsOpen.
/// </summary>
public class ExpandUI : MonoBehaviour
{
    [SerializeField] private GameObject expandedMenu;

    private bool isOpen;

    public bool IsOpen => isOpen;

    public void forceExpandUI(bool open)
    {
        isOpen = open;
        if (expandedMenu != null)
            expandedMenu.SetActive(open);
    }
}
