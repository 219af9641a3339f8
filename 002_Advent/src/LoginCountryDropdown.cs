/*
 * Country dropdown for the login form, with its own error line. Start fills the options from the
 * "countrycodes" text resource after a "---" entry at index 0, then clears the error and enables
 * the control. Picking a new value clears any error shown.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoginCountryDropdown : MonoBehaviour
{
    [SerializeField] private TMP_Dropdown dropdown;
    [SerializeField] private GameObject errorSection;
    [SerializeField] private TextMeshProUGUI errorText;

    private CanvasGroup myCanvasGroup;

    public TMP_Dropdown Dropdown => dropdown;

    void Awake()
    {
        myCanvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
    }

    void Start()
    {
        dropdown.ClearOptions();
        dropdown.AddOptions(LoadCountryNames());
        Reset();
        Enable();
    }

    private List<string> LoadCountryNames()
    {
        List<string> countryNames = new List<string>();
        TextAsset countryCodesAsset = Resources.Load<TextAsset>("countrycodes");

        // Index 0 is this placeholder, which Clear returns to; it is the only option if the
        // resource is missing.
        countryNames.Add("---");

        if (countryCodesAsset == null)
        {
            Debug.LogError("Could not load Resources/countrycodes.txt.");
            return countryNames;
        }

        // Splitting on '\n' and then trimming also drops a trailing '\r' from files with Windows
        // line endings.
        string[] lines = countryCodesAsset.text.Split('\n');

        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            if (line.Length > 0 && line[0] == '\'')
            {
                // The name runs from the opening quote to the first "',", e.g. "'France', 'FR'"
                // puts the match at 7, so Substring(1, 6) gives "France".
                int firstComma = line.IndexOf("',");
                // A value of 1 would mean an empty name ('' followed by a comma), so such lines
                // are skipped.
                if (firstComma > 1)
                {
                    string countryName = line.Substring(1, firstComma - 1);
                    countryNames.Add(countryName);
                }
            }
        }

        return countryNames;
    }

    public void OnValueChanged(int value)
    {
        Reset();
    }

    public void ShowError(string message)
    {
        errorSection.SetActive(true);
        errorText.text = message;
        // Needs a LayoutElement on the error section; setting minHeight lets the layout grow to
        // fit multi-line messages.
        errorSection.GetComponent<LayoutElement>().minHeight = errorText.preferredHeight;
    }

    public void Clear()
    {
        Reset();
        dropdown.value = 0;
    }

    public void Reset()
    {
        errorSection.SetActive(false);
        errorText.text = "";
    }

    public void Enable()
    {
        // Fetched here too in case Enable is called before Awake has run.
        if (myCanvasGroup == null)
        {
            myCanvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
        }

        myCanvasGroup.alpha = 1;
        dropdown.interactable = true;
    }
}
