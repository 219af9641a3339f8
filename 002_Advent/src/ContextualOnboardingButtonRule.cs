using UnityEngine;
using TMPro;

/// <summary>
/// Labels the help/onboarding button for where the player is: one text on the game's main menu,
/// another during play.
/// </summary>
public class ContextualOnboardingButtonRule : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI buttonLabel;
    [SerializeField] private string mainMenuText;
    [SerializeField] private string ingameText;

    public void SetMainMenuText()
    {
        if (buttonLabel != null)
            buttonLabel.text = mainMenuText;
    }

    public void SetIngameText()
    {
        if (buttonLabel != null)
            buttonLabel.text = ingameText;
    }
}
