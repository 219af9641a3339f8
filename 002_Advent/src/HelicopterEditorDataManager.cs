/*
 * Keeps the list of level text files in pathToLevels and the parsed contents of the one open file,
 * and edits that file's level sets in memory. Create, delete and rename change the files on disk
 * and keep levelFileNames matching them. Set operations change fileLevelData and then raise
 * events. OnSelectedLevelSetChanged fires when a different set, or a rebuilt one, should be shown.
 * OnLevelSetModified fires when data changed, and it marks the file dirty until SaveCurrentFile or
 * LoadFile clears the flag. Listeners such as the interaction manager rebuild the scene from
 * GetCurrentLevelSet when the selection event fires.
 */
using SkiGame;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class HelicopterEditorDataManager : MonoBehaviour
{
    public string pathToLevels = "Assets/Ski Game/Resources/SkiGameLevels";

    /// <summary>
    /// Holds bare names without folder or ".txt"; GetFullFilePath adds both back.
    /// </summary>
    public List<string> levelFileNames;

    public LevelDataManager.LevelData fileLevelData;
    public string currentFileName;

    /// <summary>
    /// Backing index, clamped against fileLevelData.sets on every read and every write.
    /// </summary>
    private int currentLevelSet;
    public int CurrentLevelSet
    {
        get
        {
            // Clamping on read keeps a stale index in range after sets are removed, e.g. index 4
            // with three sets left reads as 2.
            currentLevelSet = Mathf.Clamp(currentLevelSet, 0, fileLevelData.sets.Count - 1);
            return currentLevelSet;
        }
        set { currentLevelSet = Mathf.Clamp(value, 0, fileLevelData.sets.Count - 1); }
    }

    public event Action OnSelectedLevelSetChanged;
    public event Action OnLevelSetModified;

    public bool isDirty;

    /// <summary>
    /// If true, the current level file has changes that can be saved.
    /// </summary>
    public bool IsDirty { get { return isDirty; } set { isDirty = value; } }

    /// <summary>
    /// Hooking SetFileDirty here means any later LevelSetModified call, from this class or another,
    /// marks the file as having unsaved changes.
    /// </summary>
    void Awake()
    {
        LoadAllFileNames();

        //Register events
        OnLevelSetModified += SetFileDirty;
    }

    /// <summary>
    /// Appends each .txt file name in the levels folder to levelFileNames; names that are blank
    /// once the extension is dropped are skipped.
    /// </summary>
    public void LoadAllFileNames()
    {
        string[] allFiles = Directory.GetFiles(pathToLevels, "*.txt");
        foreach(string file in allFiles)
        {
            string fileName = Path.GetFileNameWithoutExtension(file);

            if(!string.IsNullOrWhiteSpace(fileName))
            {
                levelFileNames.Add(fileName);
            }
        }
    }

    /// <summary>
    /// Creates an empty file and lists it, returning true. Returns false for a blank name, a name
    /// already listed or a file already on disk. The open file is left as it is.
    /// </summary>
    public bool CreateNewFile(string fileName)
    {
        if(string.IsNullOrWhiteSpace(fileName))
        {
            return false;
        }

        if(levelFileNames.Contains(fileName))
        {
            return false;
        }

        string fullFilePath = GetFullFilePath(fileName);
        if (File.Exists(fullFilePath))
        {
            return false;
        }

        File.WriteAllText(fullFilePath, string.Empty);
        levelFileNames.Add(fileName);
        return true;
    }

    /// <summary>
    /// Returns false when the name is unlisted or its file is missing. When the deleted file was
    /// the open one, currentFileName is cleared and the selection event lets listeners refresh.
    /// </summary>
    public bool DeleteFile(string fileName)
    {
        if (!levelFileNames.Contains(fileName))
        {
            return false;
        }

        string fullFilePath = GetFullFilePath(fileName);
        if (!File.Exists(fullFilePath))
        {
            return false;
        }

        File.Delete(fullFilePath);
        levelFileNames.Remove(fileName);

        if(currentFileName == fileName)
        {
            currentFileName = null;
            SelectedLevelSetChanged();
        }

        return true;
    }

    /// <summary>
    /// Serializes fileLevelData into the open file and clears the dirty flag; returns false when no
    /// file is open.
    /// </summary>
    public bool SaveCurrentFile()
    {
        if (string.IsNullOrWhiteSpace(currentFileName))
        {
            return false;
        }

        string data = fileLevelData.Serialize();
        File.WriteAllText(GetFullFilePath(currentFileName), data);
        SetFileClean();
        return true;
    }

    /// <summary>
    /// Replaces fileLevelData with the parsed file and makes it the open file. fileLevelData is
    /// assigned before CurrentLevelSet, so the clamp uses the new file's set count. The name
    /// comparison runs before currentFileName is overwritten, so reloading the same file keeps the
    /// selected index (clamped).
    /// </summary>
    public bool LoadFile(string fileName)
    {
        string fullFilePath = GetFullFilePath(fileName);
        if (!File.Exists(fullFilePath))
        {
            return false;
        }

        string fileData = File.ReadAllText(fullFilePath);
        fileLevelData = LevelDataManager.ParseFile(fileData);

        //If file is not the same as previous, set level set to 0
        if (currentFileName != fileName)
        {
            CurrentLevelSet = 0;
        }

        //Set active file and tell everyone about our changes
        currentFileName = fileName;
        SetFileClean();
        SelectedLevelSetChanged();
        return true;
    }

    /// <summary>
    /// Moves the file on disk and swaps the name in the list. Returns false for an identical or
    /// blank new name or a missing source file.
    /// </summary>
    public bool RenameFile(string fileName, string newName)
    {
        if(fileName == newName)
        {
            Debug.LogWarning("New name is identical.");
            return false;
        }

        if (string.IsNullOrWhiteSpace(newName))
        {
            Debug.LogWarning("New name is empty.");
            return false;
        }

        string fullFilePath = GetFullFilePath(fileName);
        if(!File.Exists(fullFilePath))
        {
            return false;
        }

        string fullNewName = GetFullFilePath(newName);
        File.Move(fullFilePath, fullNewName);
        levelFileNames.Remove(fileName);        
        levelFileNames.Add(newName);
        return true;
    }

    /// <summary>
    /// For example "Level1" becomes pathToLevels combined with "Level1.txt".
    /// </summary>
    private string GetFullFilePath(string fileName)
    {
        return Path.Combine(pathToLevels, fileName + ".txt");
    }

    /// <summary>
    /// Returns a copy, so callers can change the list without changing levelFileNames.
    /// </summary>
    public List<string> GetLevelFileNames()
    {
        List<string> result = new List<string>();
        result.AddRange(levelFileNames);
        return result;
    }

    /// <summary>
    /// Null means no sets are loaded; the set operations below use it as their guard before
    /// indexing sets.
    /// </summary>
    public LevelDataManager.LevelSet GetCurrentLevelSet()
    {
        if (fileLevelData.sets == null || fileLevelData.sets.Count == 0)
        {
            return null;
        }
        else
        {
            return fileLevelData.sets[CurrentLevelSet];
        }
    }

    public void NextSet()
    {
        // This guard also keeps the modulo below from dividing by a zero set count.
        if (GetCurrentLevelSet() == null)
        {
            return;
        }

        // Wraps forward, e.g. with 3 sets index 2 becomes 0.
        CurrentLevelSet = (CurrentLevelSet + 1) % fileLevelData.sets.Count;
        SelectedLevelSetChanged();
    }

    public void PrevSet()
    {
        if (GetCurrentLevelSet() == null)
        {
            return;
        }

        // Adding the set count before subtracting keeps the value non-negative, because C#'s %
        // keeps the sign of the left operand; with 3 sets index 0 becomes (0 + 3 - 1) % 3 = 2.
        CurrentLevelSet = (CurrentLevelSet + fileLevelData.sets.Count - 1) % fileLevelData.sets.Count;
        SelectedLevelSetChanged();
    }

    /// <summary>
    /// Deletes all level object notations in the current set
    /// </summary>
    public void ClearCurrentSet()
    {
        LevelDataManager.LevelSet currentLevelSet = GetCurrentLevelSet();
        if (currentLevelSet == null)
        {
            return;
        }

        currentLevelSet.levelObjectNotations.Clear();

        // Both events fire: the selection event lets the scene respawn with no objects, and the
        // modified event makes the file dirty.
        SelectedLevelSetChanged();
        LevelSetModified();
    }

    public void DeleteCurrentSet()
    {
        if (GetCurrentLevelSet() == null)
        {
            return;
        }

        fileLevelData.sets.RemoveAt(CurrentLevelSet);
        // The selection steps back one and the setter clamps it; deleting index 0 of three sets
        // gives -1, clamped to 0, which is now the former second set.
        CurrentLevelSet--;

        SelectedLevelSetChanged();
        LevelSetModified();
    }

    public void ToggleCurrentSetAsStageOnly()
    {
        LevelDataManager.LevelSet currentLevelSet = GetCurrentLevelSet();
        if (currentLevelSet == null)
        {
            return;
        }

        currentLevelSet.stageOnly = !currentLevelSet.stageOnly;

        // Only the modified event fires, since the notations in the set are unchanged.
        LevelSetModified();
    }

    public void CreateNewSet()
    {
        LevelDataManager.LevelSet newLevelSet = new LevelDataManager.LevelSet();
        string defaultName = "New Level Set";
        string newSetName = defaultName;
        string format = defaultName;
        int counter = 1;

        //Check for duplicates
        bool recheck;
        // Finds the first unused name: "New Level Set", then "New Level Set 2", "New Level Set 3"
        // and so on. After each rename the scan restarts from the first set, because an earlier
        // set may already hold the new name. With sets "New Level Set" and "New Level Set 2", pass
        // one yields "New Level Set 2", pass two yields "New Level Set 3", and pass three finds no
        // match.
        do
        {
            recheck = false;

            //Go through all level sets
            foreach (var levelSet in fileLevelData.sets)
            {
                //If we found a duplicate name, increment the counter and assign the name, then go again to check for more duplicates
                if (levelSet.name == newSetName)
                {
                    newSetName = string.Format("{0} {1}", format, ++counter);
                    recheck = true;
                    break;
                }
            }
        }
        while (recheck);

        newLevelSet.name = newSetName;
        fileLevelData.sets.Add(newLevelSet);
        // The set was appended, so this selects the last index.
        CurrentLevelSet = fileLevelData.sets.IndexOf(newLevelSet);

        SelectedLevelSetChanged();
        LevelSetModified();
    }

    /// <summary>
    /// Accepts any string, including a blank one or a name another set already uses; only the
    /// modified event fires.
    /// </summary>
    public void RenameCurrentLevelSet(string value)
    {
        LevelDataManager.LevelSet currentLevelSet = GetCurrentLevelSet();

        if (currentLevelSet == null)
        {
            return;
        }

        currentLevelSet.name = value;
        LevelSetModified();
    }

    public void SelectedLevelSetChanged()
    {
        // ?. skips raising the event when nothing has subscribed.
        OnSelectedLevelSetChanged?.Invoke();
    }

    public void LevelSetModified()
    {
        OnLevelSetModified?.Invoke();
    }

    public void SetFileDirty()
    {
        IsDirty = true;
    }

    public void SetFileClean()
    {
        IsDirty = false;
    }
}
