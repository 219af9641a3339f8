/*
 * Drives the level editor's menu, level set buttons, probability windows and camera zoom by
 * forwarding each user action to the HelicopterEditorDataManager and then refreshing
 * LevelSetControls from it. Start wires the dropdown, buttons and name field, and hands one data
 * manager to both probability windows. Update redraws the set controls, the probability label and
 * the dirty indicator every frame. File actions share one modal, and delete and rename open a
 * second confirmation modal at the next end of frame. The name field is only rewritten after
 * actions that change the current set, because Update does not touch it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using static SkiGame.LevelDataManager;

public class HelicopterEditorUIManager : MonoBehaviour
{
    /// <summary>
    /// Values equal the menuOptions indices, so the dropdown index casts straight to an action;
    /// index 0, the "Menu" label, matches no member and does nothing.
    /// </summary>
    public enum MenuActions
    {
        NewFile = 1,
        SaveFile = 2,
        LoadFile = 3,
        RenameFile = 4,
        StageEdit = 5,
        DeleteFile = 6,
        Exit = 7
    }

    public HelicopterEditorDataManager dataManager;
    public HelicopterEditorDataManager interactionManager;
    public HelicopterEditorModal modal;

    [Header("Menu Dropdown")]
    public TMP_Dropdown menuDropdown;
    /// <summary>
    /// Order must stay aligned with MenuActions; inserting an entry shifts every later action by
    /// one.
    /// </summary>
    public List<string> menuOptions = new List<string>()
    {
        "Menu",
        "New",
        "Save",
        "Load",
        "Rename",
        "Stage Edit",
        "Delete File",
        "Exit Editor"
    };

    [Header("Level Set Controls")]
    public LevelSetControls levelSetControls;
    public ProbabilityWindow setProbabilityWindow;

    [Header("Object Controls")]
    public ProbabilityWindow objectProbabilityWindow;

    [Header("Editor Stuff")]
    public RectTransform editorBounds;
    /// <summary>
    /// Used as a zoom range: x is the smallest orthographic size (most zoomed in) and the reset
    /// size, y the largest.
    /// </summary>
    public Vector2 baseCameraOrthographicSize = new Vector2(5, 8);
    public float baseCameraOrthographicSizeZoomStep = 0.5f;

    /// <summary>
    /// RemoveAllListeners before each AddListener keeps a repeated setup from subscribing a handler
    /// twice; it removes only listeners added from code, not Inspector ones.
    /// </summary>
    public void Start()
    {
        menuDropdown.ClearOptions();
        menuDropdown.AddOptions(menuOptions);
        menuDropdown.onValueChanged.RemoveAllListeners();
        menuDropdown.onValueChanged.AddListener(ProcessMenuAction);

        levelSetControls.clearSetButton.onClick.RemoveAllListeners();
        levelSetControls.saveSetButton.onClick.RemoveAllListeners();
        levelSetControls.deleteSetButton.onClick.RemoveAllListeners();
        levelSetControls.createSetButton.onClick.RemoveAllListeners();
        levelSetControls.stageOnlyButton.onClick.RemoveAllListeners();
        levelSetControls.prevButton.onClick.RemoveAllListeners();
        levelSetControls.nextButton.onClick.RemoveAllListeners();
        levelSetControls.createSetButton.onClick.AddListener(CreateSet);
        levelSetControls.saveSetButton.onClick.AddListener(SaveSet);
        levelSetControls.clearSetButton.onClick.AddListener(ClearSet);
        levelSetControls.deleteSetButton.onClick.AddListener(DeleteSet);
        levelSetControls.stageOnlyButton.onClick.AddListener(ToggleSetIsStageOnly);
        levelSetControls.prevButton.onClick.AddListener(PrevSet);
        levelSetControls.nextButton.onClick.AddListener(NextSet);
        levelSetControls.LevelSetName.onValueChanged.RemoveAllListeners();
        levelSetControls.LevelSetName.onValueChanged.AddListener(UpdateSetName);
        levelSetControls.probabilityButton.onClick.RemoveAllListeners();
        levelSetControls.probabilityButton.onClick.AddListener(ShowSetProbabilityWindow);

        // Both windows share this data manager so slider edits can report back to it.
        setProbabilityWindow.dataManager = objectProbabilityWindow.dataManager = dataManager;
    }

    /// <summary>
    /// Runs every frame, so button visibility, the set index, the probability label and the dirty
    /// indicator follow the data without explicit refresh calls.
    /// </summary>
    public void Update()
    {
        levelSetControls.UpdateLevelSetControls(dataManager);

        levelSetControls.probabilityButtonText.text = GetSetProbabilityText();

        levelSetControls.dirtyIndicator.enabled = dataManager.IsDirty;

        if(editorBounds)
        {
            // Scales the bounds inversely to zoom: with x = 5 and an orthographic size of 8 the
            // scale is 5 / 8 = 0.625, and at size 5 it is 1.
            editorBounds.localScale = Vector3.one * 1 / (Camera.main.orthographicSize / baseCameraOrthographicSize.x);

            if(Input.GetKey(KeyCode.LeftControl))
            {
                // Ctrl+Minus zooms out one step, capped at y; Ctrl+Equals zooms in, floored at x;
                // Ctrl+R returns to x. From 7.8 with step 0.5, zooming out gives 8, not 8.3.
                if(Input.GetKeyDown(KeyCode.Minus))
                {
                    Camera.main.orthographicSize = Mathf.Min(baseCameraOrthographicSize.y, Camera.main.orthographicSize + baseCameraOrthographicSizeZoomStep);
                }
                else if(Input.GetKeyDown(KeyCode.Equals))
                {
                    Camera.main.orthographicSize = Mathf.Max(baseCameraOrthographicSize.x, Camera.main.orthographicSize - baseCameraOrthographicSizeZoomStep);
                }
                else if(Input.GetKeyDown(KeyCode.R))
                {
                    Camera.main.orthographicSize = baseCameraOrthographicSize.x;
                }
            }
        }
    }

    public void ProcessMenuAction(int value)
    {
        switch((MenuActions)value)
        {
            case MenuActions.NewFile:
                CreateNewFile();
            break;
            case MenuActions.SaveFile:
                SaveFile();
            break;
            case MenuActions.LoadFile:
                LoadFile();
            break;
            case MenuActions.RenameFile:
                RenameFile();
            break;
            case MenuActions.DeleteFile:
                DeleteFile();
            break;
            case MenuActions.Exit:
                ExitEditor();
            break;
        }

        // Resetting to the placeholder without notify keeps this method from re-entering and lets
        // the same action be picked again, since choosing the already selected option raises no
        // change event.
        menuDropdown.SetValueWithoutNotify(0);
    }

    public void CreateNewFile()
    {
        // The callback reads the input field when the user confirms, and loads the new file only
        // if creation reported success.
        modal.SetupModal("Create a new level file", "Give the file a name...", () => 
        {
            if(dataManager.CreateNewFile(modal.inputField.text))
            {
                dataManager.LoadFile(modal.inputField.text);
            }
        }, null, true, "Create File", "Nevermind");
        modal.ShowModal();
    }

    /// <summary>
    /// Returns whether saving succeeded so ShowRenameConfirmModal can stop before renaming a file
    /// whose latest edits failed to save.
    /// </summary>
    public bool SaveFile()
    {
        if(!dataManager.SaveCurrentFile())
        {
            modal.SetupModal("The file failed to save.", "Check the console for errors.", null, null, false, "Yes", "Understood");
            modal.ShowModal();
            return false;
        }

        return true;
    }

    public void LoadFile()
    {
        modal.SetupModal("Select a file to load", "", () =>
        {
            // Index 0 is the placeholder, so it means no file was chosen.
            if(modal.dropDownField.value == 0)
            {
                Debug.LogWarning("No file selected.");
                return;
            }

            dataManager.LoadFile(modal.dropDownField.options[modal.dropDownField.value].text);
            levelSetControls.DisplayCurrentLevelSetName(dataManager);
        }, null, false, "Load File", "Nevermind");

        List<string> fileNames = dataManager.GetLevelFileNames();
        // The placeholder shifts every file name up one index, so the callbacks read the chosen
        // option's text instead of indexing this list.
        fileNames.Insert(0, "Select a file...");

        modal.SetupDropDownField(fileNames);
        modal.ShowModal();
    }

    public void DeleteFile()
    {
        modal.SetupModal("Select a file to delete.", "", () =>
        {
            if(modal.dropDownField.value == 0)
            {
                Debug.LogWarning("No file selected.");
                return;
            }

            // Copied to a local so the confirmation keeps the chosen name after the same modal is
            // set up again.
            string fileName = modal.dropDownField.options[modal.dropDownField.value].text;
            // The confirmation is set up at end of frame, after this callback has returned,
            // because it reuses the same modal object.
            StartCoroutine(ShowFollowupModal(()=>{ShowDeleteConfirmModal(fileName);}));
        }, null, false, "Delete File", "Keep it");

        List<string> fileNames = dataManager.GetLevelFileNames();
        fileNames.Insert(0, "Select a file...");

        modal.SetupDropDownField(fileNames);
        modal.ShowModal();
    }

    public IEnumerator ShowFollowupModal(System.Action action)
    {
        yield return new WaitForEndOfFrame();
        action?.Invoke();
    }

    public void ShowDeleteConfirmModal(string fileName)
    {
        modal.SetupModal($"Are you sure you want to delete \"{fileName}\"?", "This file and every level set in it will be deleted!", 
            () => 
            {
                dataManager.DeleteFile(fileName);
            }, 
            null, false, "Yes", "No");
        modal.ShowModal();
    }

    public void ShowRenameConfirmModal(string fileName)
    {
        bool renamingCurrentFile = dataManager.currentFileName == fileName;

        modal.SetupModal(renamingCurrentFile ? "Rename the <b>current level file</b>" : $"Rename \"{fileName}\" to something else", 
            "Give the file a new name...", 
            () => 
            {
                // Trimmed so spaces typed around the name do not become part of the file name.
                string newName = modal.inputField.text.Trim();
                bool success = true;
                // The current file is saved first so unsaved edits reach it before the rename; if
                // saving fails, the rename is skipped and SaveFile's failure modal shows instead.
                if(renamingCurrentFile)
                {
                    success = SaveFile();
                }
                if(success && dataManager.RenameFile(fileName, newName))
                {
                    if(renamingCurrentFile)
                    {
                        // Reloads under the new name so the editor keeps working on the renamed
                        // file.
                        dataManager.LoadFile(newName);
                    }
                }
            }, 
            null, true, "Rename", "Nevermind");
        modal.ShowModal();
    }

    public void RenameFile()
    {
        modal.SetupModal("Select a file to rename.", "", () =>
        {
            if(modal.dropDownField.value == 0)
            {
                Debug.LogWarning("No file selected.");
                return;
            }

            string fileName = modal.dropDownField.options[modal.dropDownField.value].text;
            StartCoroutine(ShowFollowupModal(()=>{ShowRenameConfirmModal(fileName);}));
        }, null, false, "Rename File", "Nevermind");

        List<string> fileNames = dataManager.GetLevelFileNames();
        fileNames.Insert(0, "Select a file...");

        modal.SetupDropDownField(fileNames);
        modal.ShowModal();
    }

    public void ExitEditor()
    {
        // Navigation happens only when a SceneNavigationComponent sits on this same GameObject;
        // otherwise the menu action does nothing.
        Advent.Core.SceneNavigationComponent sceneNavigationComponent = GetComponent<Advent.Core.SceneNavigationComponent>();
        if(sceneNavigationComponent)
        {
            sceneNavigationComponent.GoToScene();
        }
    }

    /// <summary>
    /// The set-switching handlers refresh the controls at once and rewrite the name field, which
    /// Update leaves untouched, so the field shows the newly current set.
    /// </summary>
    public void PrevSet()
    {
        dataManager.PrevSet();
        levelSetControls.UpdateLevelSetControls(dataManager);
        levelSetControls.DisplayCurrentLevelSetName(dataManager);
    }

    public void NextSet()
    {
        dataManager.NextSet();
        levelSetControls.UpdateLevelSetControls(dataManager);
        levelSetControls.DisplayCurrentLevelSetName(dataManager);
    }

    public void CreateSet()
    {
        dataManager.CreateNewSet();
        levelSetControls.UpdateLevelSetControls(dataManager);
        levelSetControls.DisplayCurrentLevelSetName(dataManager);
    }

    public void SaveSet()
    {
        
    }

    public void ClearSet()
    {
        // UpdateLevelSetControls shows this button only when the file has at least one set, so a
        // current set is expected; its name is read when the modal opens.
        modal.SetupModal($"Are you sure you want to clear \"{dataManager.GetCurrentLevelSet().name}\"?", "All placed objects will removed.", 
            () => 
            {
                dataManager.ClearCurrentSet();
            }, 
            null, false, "Yes", "No");
        modal.ShowModal();
    }

    public void DeleteSet()
    {
        modal.SetupModal($"Are you sure you want to delete \"{dataManager.GetCurrentLevelSet().name}\"?", "This set and all of its objects and settings will be removed.", 
            () => 
            {
                // Refreshes after deletion so the index label and name field move to whichever set
                // becomes current.
                dataManager.DeleteCurrentSet();
                levelSetControls.UpdateLevelSetControls(dataManager);
                levelSetControls.DisplayCurrentLevelSetName(dataManager);
            }, 
            null, false, "Yes", "No");
        modal.ShowModal();
    }

    /// <summary>
    /// The immediate refresh flips the button label in the same click.
    /// </summary>
    public void ToggleSetIsStageOnly()
    {
        dataManager.ToggleCurrentSetAsStageOnly();
        levelSetControls.UpdateLevelSetControls(dataManager);
    }

    /// <summary>
    /// Called on each edit of the name field, so the set is renamed keystroke by keystroke;
    /// programmatic writes use SetTextWithoutNotify and do not land here.
    /// </summary>
    public void UpdateSetName(string value)
    {
        dataManager.RenameCurrentLevelSet(value);
    }

    public void ShowSetProbabilityWindow()
    {
        setProbabilityWindow.SetValueToUpdate(dataManager.GetCurrentLevelSet());
        setProbabilityWindow.ShowWindow();
    }

    public void ShowObjectProbabilityWindow(LevelObjectNotation lon)
    {
        objectProbabilityWindow.SetValueToUpdate(lon);
        objectProbabilityWindow.ShowWindow();
    }

    public void HideObjectProbabilityWindow()
    {
        objectProbabilityWindow.HideWindow();
    }

    /// <summary>
    /// Uses activeSelf, so it reports the window's own flag even if a parent object is inactive.
    /// </summary>
    public bool IsObjectProbabilityWindowActive()
    {
        return objectProbabilityWindow.window.gameObject.activeSelf;
    }

    public string GetSetProbabilityText()
    {
        LevelSet set = dataManager.GetCurrentLevelSet();

        if (set == null)
        {
            return "";
        }

        // Mathf.Lerp clamps t to 0..1 and the int cast truncates: a frequency of 0.257 gives 25.7
        // and shows as 25%, and anything above 1 shows as 100%.
        int percentEasy = (int)Mathf.Lerp(0, 100, set.frequencyEasy);
        int percentMed = (int)Mathf.Lerp(0, 100, set.frequencyMedium);
        int percentHard = (int)Mathf.Lerp(0, 100, set.frequencyHard);

        return string.Format("Probabilities\n{0}% | {1}% | {2}%", percentEasy, percentMed, percentHard);
    }

    public void OpenObjectProbabilityWindow(LevelObjectNotation lon, Vector2 anchoredPosition)
    {
        objectProbabilityWindow.SetValueToUpdate(lon);
        objectProbabilityWindow.window.anchoredPosition = anchoredPosition;
        objectProbabilityWindow.ShowWindow();
    }

}
