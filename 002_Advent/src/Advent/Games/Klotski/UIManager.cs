using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Advent.Games.Klotski
{
    /// <summary>
    /// Level select and loading: lists the levels under Resources/UnblockmeLevels, unlocks each one
    /// once the level before it is completed, loads the chosen level (or resumes the temp save)
    /// and shows the win panel.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public const string LevelsFolder = "UnblockmeLevels";

        public KlotskiLevelButton LevelButtonPrefab;
        public Transform LevelButtonParent;

        public GameObject LevelSelectPanel;
        public GameObject GamePanel;
        public GameObject WinPanel;
        public GameObject NextLevelButton;
        public Button ResumeButton;

        public TextMeshProUGUI Title;

        /// <summary>
        /// Fewest moves per level name; loaded in Awake so GameManager.LoadSaveData can read it.
        /// </summary>
        public ProgressData currentProgressData;

        private readonly List<KlotskiLevelButton> levelButtons = new List<KlotskiLevelButton>();

        private string TempSavePath
        {
            get { return Path.Combine(Application.persistentDataPath, "Unblockme", "TempSave.fun"); }
        }

        void Awake()
        {
            // The progress store writes into this folder and does not create it.
            Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Unblockme"));
            currentProgressData = ProgressManager.LoadProgress();
        }

        void Start()
        {
            GameManager.instance.filesNames.Clear();
            foreach (TextAsset level in Resources.LoadAll<TextAsset>(LevelsFolder))
            {
                GameManager.instance.filesNames.Add(level.name);
            }

            ShowLevelSelect();
        }

        public void ShowLevelSelect()
        {
            GameManager.instance.GameStats.StopTimer();
            RefreshLevelButtons();

            if (ResumeButton != null)
            {
                ResumeButton.gameObject.SetActive(File.Exists(TempSavePath));
            }

            SetPanels(true);
        }

        /// <summary>
        /// Loads a bundled level by resource name. Null (no next level) goes back to the list.
        /// </summary>
        public void SelectLevel(string levelResourceName)
        {
            if (string.IsNullOrEmpty(levelResourceName))
            {
                ShowLevelSelect();
                return;
            }

            GameManager.instance.currentPath = levelResourceName;
            GameManager.instance.GameStats.ResetStats();
            BoardManager.instance.ResetBoard();
            GameManager.instance.GameStats.StartTimer();
            SetPanels(false);
        }

        /// <summary>
        /// Reopens the unfinished level from the temp save, with its moves and time.
        /// </summary>
        public void ResumeLevel()
        {
            if (!File.Exists(TempSavePath))
            {
                return;
            }

            BoardManager.instance.ResetTempBoard();
            GameManager.instance.GameStats.SetTime(GameManager.instance.CurrentData.elapsedTime);
            GameManager.instance.GameStats.StartTimer();
            SetPanels(false);
        }

        public void TriggerWin()
        {
            GameManager.instance.GameStats.StopTimer();

            if (NextLevelButton != null)
            {
                NextLevelButton.SetActive(!GameManager.instance.IsOnLastLevel());
            }

            if (WinPanel != null)
            {
                WinPanel.SetActive(true);
            }
        }

        public void SetTitle(string title)
        {
            if (Title != null)
            {
                Title.text = title;
            }
        }

        /// <summary>
        /// A level is open when it is the first or the one before it has a record.
        /// </summary>
        public bool IsLevelUnlocked(int index)
        {
            List<string> names = GameManager.instance.filesNames;
            return index == 0 || IsLevelCompleted(names[index - 1]);
        }

        public bool IsLevelCompleted(string levelName)
        {
            return currentProgressData.levelTotalMoves.ContainsKey(Path.GetFileNameWithoutExtension(levelName));
        }

        private void RefreshLevelButtons()
        {
            if (LevelButtonPrefab == null)
            {
                return;
            }

            foreach (KlotskiLevelButton button in levelButtons)
            {
                Destroy(button.gameObject);
            }
            levelButtons.Clear();

            List<string> names = GameManager.instance.filesNames;
            for (int i = 0; i < names.Count; i++)
            {
                string levelName = names[i];
                bool isLocked = !IsLevelUnlocked(i);

                KlotskiLevelButton button = Instantiate(LevelButtonPrefab, LevelButtonParent);
                button.Setup(i + 1, isLocked, IsLevelCompleted(levelName));

                Button click = button.GetComponent<Button>();
                if (click != null)
                {
                    click.interactable = !isLocked;
                    click.onClick.AddListener(() => SelectLevel(levelName));
                }

                levelButtons.Add(button);
            }
        }

        private void SetPanels(bool levelSelect)
        {
            if (LevelSelectPanel != null)
            {
                LevelSelectPanel.SetActive(levelSelect);
            }

            if (GamePanel != null)
            {
                GamePanel.SetActive(!levelSelect);
            }

            if (WinPanel != null)
            {
                WinPanel.SetActive(false);
            }
        }
    }
}
