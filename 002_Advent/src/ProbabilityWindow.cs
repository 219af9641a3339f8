/*
 * Edits the easy, medium and hard frequencies of either a level set or a single level object with
 * three sliders. SetValueToUpdate picks the target and clears the other, and ShowWindow loads the
 * sliders from it. Each slider move writes all three slider values back to the target, refreshes
 * the percentage labels and calls LevelSetModified on the data manager, if one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProbabilityWindow : MonoBehaviour
{
    public RectTransform window;
    public HelicopterEditorDataManager dataManager;
    
    public Slider easySlider;
    public Slider medSlider;
    public Slider hardSlider;

    public TMP_Text easyText;
    public TMP_Text medText;
    public TMP_Text hardText;

    public Button closeButton;

    /// <summary>
    /// At most one of these is non-null; when both are null, slider moves change nothing.
    /// </summary>
    private SkiGame.LevelDataManager.LevelSet levelSet;
    private SkiGame.LevelDataManager.LevelObjectNotation levelObjectNotation;

    void Start()
    {
        easySlider.onValueChanged.RemoveAllListeners();
        medSlider.onValueChanged.RemoveAllListeners();
        hardSlider.onValueChanged.RemoveAllListeners();

        easySlider.onValueChanged.AddListener(SliderMove);
        medSlider.onValueChanged.AddListener(SliderMove);
        hardSlider.onValueChanged.AddListener(SliderMove);

        // The close button is optional.
        if(closeButton)
        {
            closeButton.onClick.RemoveAllListeners();
            closeButton.onClick.AddListener(HideWindow);
        }
    }

    public void SetValueToUpdate(SkiGame.LevelDataManager.LevelSet set)
    {
        levelObjectNotation = null;
        levelSet = set;
    }

    public void SetValueToUpdate(SkiGame.LevelDataManager.LevelObjectNotation lon)
    {
        levelObjectNotation = lon;
        levelSet = null;
    }

    public void SliderMove(float value)
    {
        // A level object target takes precedence; with no target the method returns before
        // updating labels or notifying the data manager.
        if(levelObjectNotation != null)
        {
            UpdateLevelObject();
        }
        else if(levelSet != null)
        {
            UpdateLevelSet();
        }
        else
        {
            return;
        }

        UpdateTextDisplay();

        if(dataManager)
        {
            dataManager.LevelSetModified();
        }
    }

    public void UpdateLevelSet()
    {
        levelSet.frequencyEasy = easySlider.value;
        levelSet.frequencyMedium = medSlider.value;
        levelSet.frequencyHard = hardSlider.value;
    }

    public void UpdateLevelObject()
    {
        levelObjectNotation.frequencyEasy = easySlider.value;
        levelObjectNotation.frequencyMedium = medSlider.value;
        levelObjectNotation.frequencyHard = hardSlider.value;
    }

    public void UpdateTextDisplay()
    {
        // Lerp clamps to 0..1 and F0 rounds, so 0.257 shows as 26% here, while the set's
        // probability button truncates it to 25%.
        easyText.text = $"{Mathf.Lerp(0, 100, easySlider.value):F0}%";
        medText.text = $"{Mathf.Lerp(0, 100, medSlider.value):F0}%";
        hardText.text = $"{Mathf.Lerp(0, 100, hardSlider.value):F0}%";
    }

    public void UpdateSliders()
    {
        // With no target the sliders reset to 1, shown as 100%.
        float easyValue = 1;
        float medValue = 1;
        float hardValue = 1;

        if(levelObjectNotation != null)
        {
            easyValue = levelObjectNotation.frequencyEasy;
            medValue = levelObjectNotation.frequencyMedium;
            hardValue = levelObjectNotation.frequencyHard;
        }
        else if(levelSet != null)
        {
            easyValue = levelSet.frequencyEasy;
            medValue = levelSet.frequencyMedium;
            hardValue = levelSet.frequencyHard;
        }

        // Set without notify, so loading values does not trigger SliderMove and report a
        // modification.
        easySlider.SetValueWithoutNotify(easyValue);
        medSlider.SetValueWithoutNotify(medValue);
        hardSlider.SetValueWithoutNotify(hardValue);

        UpdateTextDisplay();
    }

    public void ShowWindow()
    {
        // Sliders are refreshed before activation so the window never shows the previous target's
        // values.
        UpdateSliders();
        window.gameObject.SetActive(true);
    }

    public void HideWindow()
    {
        window.gameObject.SetActive(false);
    }
}
