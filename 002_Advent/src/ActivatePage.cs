/*
 * Activation-code login page built on LoginPage. Submitting validates the code, locks the fields
 * and hands the code to the assigned manager through IActivatable. On mobile an extra continue
 * button calls AccessControl.AdvanceAfterValidation.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActivatePage : LoginPage
{
	private void Awake() {
		if (mobileContinueButton) {
            mobileContinueButton.gameObject.SetActive(Advent.Core.DeviceUtils.isMobileDevice());
            mobileContinueButton.onClick.AddListener(() => {
				Advent.Core.AccessControl.AdvanceAfterValidation();
			});
		}
		if (mobileContinueButtonSpacer) {
			mobileContinueButtonSpacer.SetActive(Advent.Core.DeviceUtils.isMobileDevice());
		}
	}

	public override void Show() {
		base.Show();
		// Clearing on each Show removes a code and error left from an earlier visit.
		codeTextInput.Clear();
	}

    [Header("Activation Page Elements")] [SerializeField]
    private MonoBehaviour manager;
    [SerializeField] private LoginInput codeTextInput;

	[Header("Mobile Only")]
	[SerializeField] private Button mobileContinueButton;
	[SerializeField] private GameObject mobileContinueButtonSpacer;

    protected override void OnSubmitClicked()
    {
        if (!ValidateInput())
        {
            return;
        }
        
        // Fields are locked before the async call, and nothing in this class re-enables them
        // afterwards.
        ToggleFields(false);
        ClearError();

        if(manager is IActivatable activatable)
        {
            // The task is not awaited here.
            activatable.ActivateAsync(codeTextInput.InputField.text);
        }
    }

    public override void ToggleFields(bool active)
    {
		base.ToggleFields(active);

		if (active) {
			codeTextInput.Enable();
		}
		else {
			codeTextInput.Disable();
		}

		if (mobileContinueButton) {
			mobileContinueButton.interactable = active;
			// Halves the opacity while disabled; GetOrAddComponent creates the CanvasGroup the
			// first time it is needed.
			mobileContinueButton.gameObject.GetOrAddComponent<CanvasGroup>().alpha = active ? 1f : 0.5f;
		}
    }

    protected override bool ValidateInput()
    {
        // Whitespace-only input counts as empty.
        if (string.IsNullOrWhiteSpace(codeTextInput.InputField.text))
        {
            codeTextInput.ShowError("Activation code is required");
            return false;
        }

        return true;
    }
}
