/*
 * Editor tool that loads level text files from a folder, rebuilds one set of the chosen file as
 * scene objects and writes edits back. Browsing runs NextFile or BackFile, then ShowFile, ShowSet
 * and PlaceLevelSetData. Saving goes the other way: SaveCurrentSetToData reads the
 * LevelEncoderObject children into fileLevelData, and SaveDataToFile writes all of fileLevelData
 * out. ClearLevel resets the shared set name and frequencies, so each loader clears before it
 * copies new values in.
 */
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SkiGame.LevelDataManager;

namespace SkiGame
{
	public class LevelEncoder : MonoBehaviour
	{
		public string pathToLevels = "Assets/Ski Game/Resources/SkiGameLevels";
		public TMP_InputField fileNameText;
		public TMP_InputField setNameText;
		public Transform bounds;
		public GameObject confirmNewFileScreen;
		public TextMeshProUGUI newFileName;
		public string fileName;
        public string setName;
        public Slider easyFrequencySlider;
        public Slider mediumFrequencySlider;
        public Slider hardFrequencySlider;

        private float setFrequencyEasy;
		private float setFrequencyMedium;
		private float setFrequencyHard;

		[SerializeField]
		private LevelDataManager.LevelData fileLevelData;
		private string[] textFiles;
		private int fileIndex = -1;
		private int setIndex;

		[Header("GameObjects")]
		public GameObject tree;
        public GameObject rock;
        public GameObject snowman;
        public GameObject santahat;
        public GameObject present;
        public GameObject snowflake;
        public GameObject heart;

		void Start()
		{
			confirmNewFileScreen.SetActive(false);
			fileName = fileNameText.text;
            setName = setNameText.text;
            LoadTextFiles();
		}

		public void LoadTextFiles()
		{
			// Only .txt files directly inside the folder are listed; an empty result leaves
			// textFiles as an empty array, which makes NextFile and BackFile return early.
			textFiles = Directory.GetFiles(pathToLevels, "*.txt");
            if (textFiles.Length == 0)
            {
                Debug.Log("No Files");
                return;
            }
        }

		private void ShowFile()
		{
			fileName = Path.GetFileNameWithoutExtension(textFiles[fileIndex]);
            Debug.Log(fileName);
			fileNameText.text = fileName;
			// Replaces the whole in-memory file data, so set edits from the previous file that
			// were not saved are dropped; setIndex is reset because the new file may have fewer
			// sets.
			fileLevelData = LevelDataManager.ParseFile(File.ReadAllText(textFiles[fileIndex]));
			setIndex = 0;
            ShowSet();
		}

		public void NextFile()
		{
			ClearLevel();
            if (textFiles.Length == 0)
            {
                return;
            }
            fileIndex = (fileIndex + 1) % textFiles.Length;
			ShowFile();
		}

		public void BackFile()
		{
			ClearLevel();
			if (textFiles.Length == 0)
			{
				return;
			}
			// Adding the length before the modulo keeps the index non-negative: with three files,
			// index 0 becomes (0 - 1 + 3) % 3 = 2.
			fileIndex = (fileIndex - 1 + textFiles.Length) % textFiles.Length;
            ShowFile();
		}

		public void ShowSet()
        {
            ClearLevel();
			if (fileLevelData.sets.Count == 0)
			{
				return;
			}
            // The frequencies are copied before SetSliderFrequencies so the sliders show the
            // loaded set instead of ClearLevel's defaults of 1.
            setFrequencyEasy = fileLevelData.sets[setIndex].frequencyEasy;
            setFrequencyMedium = fileLevelData.sets[setIndex].frequencyMedium;
            setFrequencyHard = fileLevelData.sets[setIndex].frequencyHard;
            SetSliderFrequencies();
            setName = fileLevelData.sets[setIndex].name;
			setNameText.text = setName;
			Debug.Log(setName);
            PlaceLevelSetData(fileLevelData.sets[setIndex]);
        }

		public void NextSet()
		{
			if (fileLevelData.sets.Count == 0)
			{
				return;
			}
			setIndex = (setIndex + 1) % fileLevelData.sets.Count;
            ShowSet();
		}

		public void BackSet()
		{
			if (fileLevelData.sets.Count == 0)
			{
				return;
			}
			setIndex = (setIndex - 1 + fileLevelData.sets.Count) % fileLevelData.sets.Count;
            ShowSet();
        }

		public void SaveCurrentSetToData()
		{
			if(setName == "")
			{
				return;
			}
			Debug.Log("Trying to save set to data");
			var newSet = new LevelDataManager.LevelSet();
			newSet.name = setName;
			newSet.frequencyEasy = setFrequencyEasy;
			newSet.frequencyMedium = setFrequencyMedium;
			newSet.frequencyHard = setFrequencyHard;
			// Only direct children of this transform that carry a LevelEncoderObject become
			// notations; other children are skipped.
			for(var i = 0; i < transform.childCount; i++)
			{
				LevelEncoderObject levelObject = transform.GetChild(i).GetComponent<LevelEncoderObject>();
				if(levelObject == null)
				{
					continue;
				}
				newSet.levelObjectNotations.Add(levelObject.GetLONData());
			}
			// Sets are keyed by name. An existing set with the same name is replaced in place and
			// keeps its stageOnly flag; otherwise the new set is appended.
			for(int i= 0; i < fileLevelData.sets.Count; i++)
			{
				if(fileLevelData.sets[i].name == newSet.name)
				{
					newSet.stageOnly = fileLevelData.sets[i].stageOnly;
					fileLevelData.sets[i] = newSet;
					return;
				}
			}
			fileLevelData.sets.Add(newSet);
		}

		public void DeleteCurrentSetFromData()
		{
			if (setName == "")
			{
				return;
			}
			for (int i = 0; i < fileLevelData.sets.Count; i++)
			{
				if (fileLevelData.sets[i].name == setName)
				{
					fileLevelData.sets.RemoveAt(i);
				}
			}
			// Clears the scene and moves on through NextSet; if no sets remain, NextSet returns at
			// once and the scene stays empty.
			ClearLevel();
			NextSet();
		}

		public void SaveDataToFile()
		{
			if(fileName == "")
			{
				return;
			}
			// The current set is committed into fileLevelData first, even when the folder check
			// below fails and nothing is written.
			SaveCurrentSetToData();
			Debug.Log("Trying to save data to file");
			string path = Path.Combine(pathToLevels, fileName + ".txt");
			if(!Directory.Exists(pathToLevels))
			{
				return;
			}
			// File.CreateText overwrites any file of that name. Each set becomes a Set: line, a
			// -Freq: line, a -LONS: header, one bracketed line per object, an optional -StageOnly
			// line and a blank line; stage lines follow the sets.
			using (StreamWriter sw = File.CreateText(path))
            {
				//Each LevelSet
				foreach(LevelDataManager.LevelSet set in fileLevelData.sets)
				{
					sw.WriteLine("Set: " + set.name);
					// Mathf.Lerp clamps its factor to 0..1 and the int cast truncates, so a slider
					// value of 0.456 is stored as 45 and any value above 1 as 100.
					sw.WriteLine(string.Format("-Freq: {0},{1},{2}", (int)Mathf.Lerp(0, 100, set.frequencyEasy), (int)Mathf.Lerp(0, 100, set.frequencyMedium), (int)Mathf.Lerp(0, 100, set.frequencyHard)));
					sw.WriteLine("-LONS: ");
					foreach (LevelDataManager.LevelObjectNotation LON in set.levelObjectNotations)
					{
						// Invariant culture keeps a decimal point in positions whatever the system
						// locale, giving lines such as [tree|12.5,3|100,100,100] for default
						// frequencies.
						sw.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[{0}|{1},{2}|{3},{4},{5}]", LON.objectKey, LON.position.x, LON.position.y, (int)Mathf.Lerp(0, 100, LON.frequencyEasy), (int)Mathf.Lerp(0, 100, LON.frequencyMedium), (int)Mathf.Lerp(0, 100, LON.frequencyHard)));
					}
					if (set.stageOnly) sw.WriteLine("-StageOnly");
					sw.WriteLine("");
				}
				foreach (LevelDataManager.Stage stage in fileLevelData.stages) sw.WriteLine(stage.Serialize());
			}
			LoadTextFiles();
		}

		/// <summary>
		/// Empties fileLevelData and the scene, then writes a one-line placeholder file,
		/// overwriting any existing file with the same name.
		/// </summary>
		public void CreateBlankFile()
		{
			confirmNewFileScreen.SetActive(false);
			fileLevelData = new LevelData();
			ClearLevel();
			Debug.Log("Trying to save data to file");
			string path = Path.Combine(pathToLevels, fileName + ".txt");
			if (!Directory.Exists(pathToLevels))
			{
				return;
			}
			using (StreamWriter sw = File.CreateText(path))
			{
				sw.WriteLine("File Created, no sets added");
			}
			LoadTextFiles();
		}

		public void SetFileName(string newName)
		{
			fileName = newName;
		}

		public void SetSetName(string newName)
		{
			setName = newName;
		}

		public void OpenConfirmFile()
		{
			if(fileName == "" || fileName == null)
			{
				return;
			}
			confirmNewFileScreen.SetActive(true);
			newFileName.text = fileName;
		}

		public void CloseConfirmFile()
		{
			confirmNewFileScreen.SetActive(false);
		}

		public void ClearLevel()
		{
            // GetComponentsInChildren covers this object and its active descendants. Destroy takes
            // effect at the end of the frame, so the old objects still exist while ShowSet places
            // the new ones.
            foreach (LevelEncoderObject levelObject in GetComponentsInChildren<LevelEncoderObject>())
            {
                GameObject.Destroy(levelObject.gameObject);
            }
			setName = "";
			setNameText.text = setName;
			setFrequencyEasy = 1;
			setFrequencyMedium = 1;
			setFrequencyHard = 1;
        }

		public void PlaceLevelSetData(LevelDataManager.LevelSet setData)
		{
			foreach(LevelObjectNotation LON in setData.levelObjectNotations)
			{
                GameObject placeObject;
                // Keys are matched case-insensitively; an unknown key is logged and falls back to
                // the snowflake prefab, so every entry still appears in the layout.
                switch (LON.objectKey.ToUpperInvariant())
                {
                    case "TREE":
                        placeObject = tree;
                        break;
                    case "ROCK":
                        placeObject = rock;
                        break;
                    case "SNOWMAN":
                        placeObject = snowman;
                        break;
                    case "SANTAHAT":
                        placeObject = santahat;
                        break;
                    case "SNOWFLAKE":
                        placeObject = snowflake;
                        break;
                    case "HEART":
                        placeObject = heart;
                        break;
                    case "PRESENT":
                        placeObject = present;
                        break;
                    default:
                        Debug.Log("No obstacle found");
                        placeObject = snowflake;
                        break;
                }

                GameObject newObject = Instantiate(placeObject);
                newObject.transform.rotation = Quaternion.Euler(0, 0, 0);
                // Assigning parent keeps the world position, so localPosition has to be set after
                // it to place the object relative to bounds.
                newObject.transform.parent = bounds;
                // Files store y growing downward, so it is negated back: a stored y of 3 becomes a
                // local y of -3.
                newObject.transform.localPosition = new Vector2(LON.position.x, LON.position.y * -1);
                LevelEncoderObject levelObject = newObject.GetComponent<LevelEncoderObject>();
                // Marks the instance as a placed copy rather than a palette source, so
                // ObjectDesigner drags it directly and allows right-click deletion.
                levelObject.parent = false;
                levelObject.easyFreq = LON.frequencyEasy;
                levelObject.mediumFreq = LON.frequencyMedium;
                levelObject.hardFreq = LON.frequencyHard;
            }
        }

        public void SetSliderFrequencies()
        {
            easyFrequencySlider.value = setFrequencyEasy;
            mediumFrequencySlider.value = setFrequencyMedium;
            hardFrequencySlider.value = setFrequencyHard;
        }

        public void SetEasyFrequency()
        {
            setFrequencyEasy = easyFrequencySlider.value;
        }

        public void SetMediumFrequency()
        {
            setFrequencyMedium = mediumFrequencySlider.value;
        }

        public void SetHardFrequency()
        {
            setFrequencyHard = hardFrequencySlider.value;
        }
    }
}
