/*
 * Keeps the player's catch records and shows them in a journal book. The records are a list of
 * JournalSaveData, loaded from and saved to PlayerPrefs as JSON under one key. AddJournalEntry
 * updates the list, sends the catch notification and saves. OpenBook refreshes the journal pages
 * from the list before showing the book, which is hidden and shown through a CanvasGroup. Start
 * has to run first, since it loads the list and finds the CanvasGroup.
 */
using System.Collections.Generic;
using UnityEngine;
using Advent.Core.Books;
using TMPro;
using UnityEngine.UI;
using System.Linq;
using Advent.Core;

namespace Advent.Games.FishingGame
{
    public class FishingGameJournalManager : MonoBehaviour
    {
        [SerializeField]
        private JournalEntry[] journalEntries;

        [SerializeField]
        private Book book;

        [SerializeField]
        private Material silhouetteMaterial;

        [SerializeField]
        private ConfirmModal resetConfirmModal;

        /// <summary>
        /// One record for each item name. UpdateJournal looks up multi-part pieces by the entry
        /// name plus ":index".
        /// </summary>
        private List<JournalSaveData> saveData;
        /// <summary>
        /// The most recent catch of this session, or null before any catch. It is used to open that
        /// catch's page.
        /// </summary>
        private CaughtObject lastEntry;
        private CanvasGroup bookCG;

        private const string FISHING_GAME_SAVE_DATA_KEY = "FishingGameSaveData";

        void Start()
        {
            LoadData();

            lastEntry = null;

            bookCG = book.gameObject.GetComponent<CanvasGroup>();
            if (bookCG == null)
            {
                bookCG = book.gameObject.AddComponent<CanvasGroup>();
            }

            ToggleBook(false);
        }

        public void OpenBook()
        {
            UpdateJournal();

            book.Close();
            ToggleBook(true);
        }

        private void UpdateJournal()
        {
            // Obtained items show their image normally, while missing ones get the silhouette
            // material and placeholder text.
            foreach (JournalEntry entry in journalEntries)
            {
                if (!entry.multiPartEntry)
                {
                    JournalSaveData data = saveData.FirstOrDefault(item => item.name == entry.name);
                    if (data != null)
                    {
                        if (entry.count)
                        {
                            entry.count.text = $"Count: {data.count}";
                        }

                        if (entry.stats)
                        {
                            entry.stats.text = $"Best Length: {data.bestLength} cm\nBest Weight: {data.bestWeight} kg";
                        }

                        entry.image[0].material = null;
                    }
                    else
                    {
                        entry.image[0].material = silhouetteMaterial;
                        if (entry.count)
                        {
                            entry.count.text = $"Count: 0";
                        }
                        if (entry.stats)
                        {
                            entry.stats.text = $"Best Length: 0000 cm\nBest Weight: 0000 kg";
                        }
                    }
                }
                else
                {
                    // Gathers records whose names contain the entry name, then matches each image
                    // to an exact "name:i" record.
                    List<JournalSaveData> dataList = saveData.Where(item => item.name.Contains(entry.name)).ToList();
                    int count = 0;
                    // Missing pieces move to the front and found ones to the back. Example: with
                    // three images and only piece 1 found, [0,1,2] becomes [2,0,1], stays the
                    // same, then becomes [0,2,1].
                    for (int i = entry.image.Length - 1; i >= 0; i--)
                    {
                        JournalSaveData data = dataList.FirstOrDefault(item => item.name == entry.name + $":{i}");
                        if (data == null)
                        {
                            entry.image[i].material = silhouetteMaterial;
                            entry.image[i].transform.SetAsFirstSibling();
                        }
                        else
                        {
                            entry.image[i].material = null;
                            // The count shown is the sum over all pieces found.
                            count += data.count;
                            entry.image[i].transform.SetAsLastSibling();
                        }
                    }

                    if (entry.count)
                    {
                        entry.count.text = $"Count: {count}";
                    }
                }
            }
        }

        public void AddJournalEntry(CaughtObject caughtObject)
        {
            // A first catch makes a record with count 1. Later catches add 1 and keep the larger
            // length and weight.
            JournalSaveData entry = saveData.FirstOrDefault(item => item.name == caughtObject.caughtObject.name);
            if (entry == null)
            {
                entry = new JournalSaveData(caughtObject.caughtObject.name, caughtObject.length, caughtObject.weight);
                saveData.Add(entry);
            }
            else
            {
                entry.count += 1;
                entry.bestLength = Mathf.Max(entry.bestLength, caughtObject.length);
                entry.bestWeight = Mathf.Max(entry.bestWeight, caughtObject.weight);
            }

            lastEntry = caughtObject;

            // The notification gets the record already updated, so it can tell whether this catch
            // set a best.
            EventManager.instance.DispatchEvent("FishingGame_Catch_Notification", new CatchNotificationEvent(caughtObject, entry));
            SaveData();
        }

        public void OpenMostRecentJournalEntry()
        {
            if (lastEntry == null)
            {
                OpenBook();
                return;
            }

            // An exact match comes first. The Contains fallback handles piece names such as
            // "Name:2".
            JournalEntry entry = journalEntries.FirstOrDefault(item => item.name == lastEntry.caughtObject.name);
            if (entry == null)
            {
                entry = journalEntries.FirstOrDefault(item => lastEntry.caughtObject.name.Contains(item.name));
            }

            OpenBook();

            // If no journal entry matches, the book still opens, without turning to a page.
            if (entry != null)
            {
                book.GoToPage(entry.bookPage);
            }
        }

        private void LoadData()
        {
            // The empty default means nothing is saved yet, so a new list is started.
            string text = PlayerPrefs.GetString(FISHING_GAME_SAVE_DATA_KEY, "");
            if (text != "")
            {
                JournalJSONData data = JsonUtility.FromJson<JournalJSONData>(text);
                saveData = data.savedData;
            }
            else
            {
                saveData = new List<JournalSaveData>();
            }
        }

        private void SaveData()
        {
            JournalJSONData data = new JournalJSONData(saveData);
            string json = JsonUtility.ToJson(data);
            PlayerPrefs.SetString(FISHING_GAME_SAVE_DATA_KEY, json);
        }

        public void ResetProgress()
        {
            ToggleBook(false);
            // The first callback deletes the saved key, reloads to get an empty list and refreshes
            // the pages, leaving the book hidden. The second callback shows the book again.
            resetConfirmModal.SetupModal(() =>
            {
                PlayerPrefs.DeleteKey(FISHING_GAME_SAVE_DATA_KEY);
                LoadData();
                UpdateJournal();
            }, () =>
            {
                ToggleBook(true);
            });
            resetConfirmModal.showModal();
        }

        public bool HasObtained(string itemName)
        {
            // Returns false until Start has loaded the list.
            return saveData != null && saveData.Any(item => item.name == itemName);
        }

        public void ToggleBook(bool active)
        {
            // Alpha 0 plus no raycast blocking hides the book and lets clicks pass through it
            // while its GameObject stays active.
            bookCG.alpha = active ? 1 : 0;
            bookCG.interactable = active;
            bookCG.blocksRaycasts = active;
        }
    }

    [System.Serializable]
    public class JournalEntry
    {
        public string name;
        public Image[] image;
        public TextMeshProUGUI count;
        public TextMeshProUGUI stats;
        public int bookPage;
        public bool multiPartEntry;
    }

    [System.Serializable]
    public class JournalSaveData
    {
        public string name;
        public int count;
        public float bestLength;
        public float bestWeight;

        /// <summary>
        /// count starts at 1 because a record is created on the first catch.
        /// </summary>
        public JournalSaveData(string name, float length, float weight)
        {
            this.name = name;
            bestLength = length;
            bestWeight = weight;
            count = 1;
        }
    }

    /// <summary>
    /// Wraps the list because JsonUtility serializes an object at the top level, not a bare list.
    /// </summary>
    public class JournalJSONData
    {
        public List<JournalSaveData> savedData;

        public JournalJSONData(List<JournalSaveData> data)
        {
            savedData = data;
        }
    }
}
