/*
 * Holds the level set panel's widgets and switches them between three states read from the data
 * manager: no file loaded, a file with no sets, and a file with a current set whose index,
 * stage-only flag and object count are shown. HelicopterEditorUIManager calls the refresh every
 * frame and after set actions, and calls the name display only after the current set changes.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using static SkiGame.LevelDataManager;

[System.Serializable]
public class LevelSetControls : MonoBehaviour
{
    [Header("Title")]
    public GameObject TitleBox;
    public TMP_Text TitleText;
    public Image dirtyIndicator;

    [Header("Level Set Upper Section")]
    public GameObject LevelSetGroupUpperBox;
    public GameObject SetIndexBox;
    public TMP_Text SetIndexText;
    public Button createSetButton;
    public Button saveSetButton;
    public Button clearSetButton;
    public Button deleteSetButton;
    public Button stageOnlyButton;
    public TMP_Text stageOnlyButtonText;

    [Header("Level Set Lower Section")]
    public GameObject LevelSetGroupLowerBox;
    public TMP_InputField LevelSetName;
    public Button prevButton;
    public Button nextButton;
    public Button probabilityButton;
    public TMP_Text probabilityButtonText;

    [Header("Other UI")]
    public ProbabilityWindow setProbabilityDisplay;

    public GameObject PlaceableObjectSection;
    public TMP_Text levelObjectCountText;

    /// <summary>
    /// Uses SetTextWithoutNotify so filling the field does not fire its change event, which the UI
    /// manager handles by renaming the set; with no current set the field is left as is.
    /// </summary>
    public void DisplayCurrentLevelSetName(HelicopterEditorDataManager dataManager)
    {
        if(dataManager.GetCurrentLevelSet() != null)
        {
            LevelSetName.SetTextWithoutNotify(dataManager.GetCurrentLevelSet().name);
        }
    }

    public void UpdateLevelSetControls(HelicopterEditorDataManager dataManager)
    {
        LevelData data = dataManager.fileLevelData;

        if(!string.IsNullOrWhiteSpace(dataManager.currentFileName)) //there is a level file
        {
            //Set title to show file name
            TitleText.text = "Level File: " + dataManager.currentFileName;
            // Only the indicator's GameObject is toggled here; the UI manager sets its
            // Image.enabled flag from IsDirty.
            dirtyIndicator.gameObject.SetActive(true);

            //if there is a set in the file, display the current set data
            if(dataManager.fileLevelData.sets.Count > 0)
            {
                LevelSetGroupUpperBox.SetActive(true);
                LevelSetGroupLowerBox.SetActive(true);

                SetIndexBox.SetActive(true);
                // CurrentLevelSet is zero-based, so index 0 in a file with 3 sets shows as 1/3.
                SetIndexText.text = $"{(dataManager.CurrentLevelSet + 1)}/{data.sets.Count}";

                LevelSet currentSet = dataManager.GetCurrentLevelSet();

                deleteSetButton.gameObject.SetActive(true);

                clearSetButton.gameObject.SetActive(true);
                // The clear button stays visible but cannot be clicked when the set has no
                // objects.
                clearSetButton.interactable = currentSet.levelObjectNotations.Count > 0;
                
                stageOnlyButton.gameObject.SetActive(true);
                // The \n puts the on/off state on its own line of the button label.
                stageOnlyButtonText.text = currentSet.stageOnly ? "Stages Only\nOn" : "Stages Only\nOff";

                levelObjectCountText.gameObject.SetActive(true);
                levelObjectCountText.text = $"Object Count: {currentSet.levelObjectNotations.Count}";

                PlaceableObjectSection.SetActive(true);
            }
            else //No sets found
            {
                // Only the upper section stays visible when the file has no sets.
                LevelSetGroupUpperBox.SetActive(true);

                LevelSetGroupLowerBox.SetActive(false);
                stageOnlyButton.gameObject.SetActive(false);

                SetIndexBox.SetActive(false);
                deleteSetButton.gameObject.SetActive(false);
                clearSetButton.gameObject.SetActive(false);
                
                levelObjectCountText.gameObject.SetActive(false);

                PlaceableObjectSection.SetActive(false);
            }
        }
        else //No level file loaded or created
        {
            TitleText.text = "Please create or load a file...";

            LevelSetGroupUpperBox.SetActive(false);
            LevelSetGroupLowerBox.SetActive(false);
            levelObjectCountText.gameObject.SetActive(false);
            PlaceableObjectSection.SetActive(false);

            dirtyIndicator.gameObject.SetActive(false);
        }
    }
}
