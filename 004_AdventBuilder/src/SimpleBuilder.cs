/*
 * Keeps one sprite index per clickable shape, steps each shape through its own sprite list on
 * click, and stores the indices as a string-keyed dictionary. Shapes and shapeSprites are matched
 * by position, so shapes[i] always draws from shapeSprites[i]. At start the shape colliders are
 * switched off. The saved indices are then loaded, or set to zero when nothing is stored, and an
 * initialized event is sent. A reset goes through a confirm modal, and clicks stay disabled while
 * the modal is open.
 */
using System.Collections.Generic;
using Advent.Core;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using StorageInterface;

namespace Advent.Builder
{
    public class SimpleBuilder : MonoBehaviour
    {
        [Header("Shape Sprite Lists")]
        [SerializeField] public List<SimpleBuilderSpriteList> shapeSprites;
        
        [Header("Scene Objects")]
        [SerializeField] List<SimpleBuilderShape> shapes;
        [SerializeField] ConfirmModal confirmModal;
        [SerializeField] OnboardingManager onboardingManager;

        /// <summary>
        /// Holds one entry per element of shapes, in the same order, each indexing into
        /// shapeSprites[i].Shapes; it stays null until Initialize fills it.
        /// </summary>
        List<int> spriteIndices;

        /// <summary>
        /// Only the presence of this PlayerPrefs key is checked, never its value.
        /// </summary>
        public string PlayerPrefsFirstRunFlag = "simpleBuilderFirstRun";

        private string saveKey
        {
            get
            {
                return "tapestry";
            }
        }

        void Start()
        {
            Initialize();
        }

        void Initialize()
        {
            // Colliders are re-enabled here only when an onboarding manager is assigned and the
            // first-run key exists; otherwise clicks stay off until enableBuilder is called
            // elsewhere.
            disableBuilder();
            if (onboardingManager != null)
            {
                if (PlayerPrefs.HasKey(PlayerPrefsFirstRunFlag))
                { 
                    enableBuilder();
                }
            }
            if (Storage.GetStringStringDictionary(saveKey, "Disk", null) != null)
            {
                LoadTapestry();
            }
            else
            {
                ResetSpriteIndices();
            }
            // Dispatched on both branches, after spriteIndices has been filled.
            EventManager.instance.DispatchEvent("TapestryInitalized", new { });
        }

        /// <summary>
        /// This replaces the in-memory indices with the stored ones, so any clicks made since the
        /// last SaveTapestry are undone, both in the model and on screen.
        /// </summary>
        public void LoadTapestry()
        {
            var indicesSaved = Storage.GetStringStringDictionary(saveKey, "Disk", null);
            if (indicesSaved != null)
            {
                CreateIndicesModelFromSaveData(indicesSaved);
                RefreshDisplayedTapestry();
            }
        }

        /// <summary>
        /// Keys are the shape positions "0", "1", ... as written by PreProcessIndicesModel; a
        /// missing key throws KeyNotFoundException and a non-numeric value throws FormatException,
        /// while extra keys are ignored.
        /// </summary>
        void CreateIndicesModelFromSaveData(Dictionary<string, string> storedIndicesDictionary)
        {
            spriteIndices = new List<int>();
            spriteIndices.Clear();
            for (int i = 0; i < shapes.Count; i++)
            {
                i.ToString();
                spriteIndices.Add(int.Parse(storedIndicesDictionary[i.ToString()]));
            }
        }

        void RefreshDisplayedTapestry()
        {
            for (int i = 0; i < shapes.Count; i++)
            {
                shapes[i].SpriteRenderer.sprite = shapeSprites[i].Shapes[spriteIndices[i]];
            }
        }

        public void SaveTapestry()
        {
            var indicesData = PreProcessIndicesModel();
            Storage.SetStringStringDictionary(saveKey, indicesData, "Disk");
        }

        /// <summary>
        /// For example, three shapes with indices 2, 0, 1 become {"0":"2", "1":"0", "2":"1"}.
        /// </summary>
        Dictionary<string, string> PreProcessIndicesModel()
        {
            var indicesData = new Dictionary<string, string>();

            for (int i = 0; i < shapes.Count; i++)
            {
                indicesData.Add(i.ToString(), spriteIndices[i].ToString());
            }

            return indicesData;
        }

        void ResetSpriteIndices()
        {
            spriteIndices = new List<int>();
            for (int i = 0; i < shapes.Count; i++)
            {
                spriteIndices.Add(0);
            }
        }

        /// <summary>
        /// Example: with 4 sprites, index 3 becomes 4, and 4 &gt;= 4 wraps it to 0. shapeNumber
        /// must be a valid index into shapes, shapeSprites and spriteIndices.
        /// </summary>
        public void GoNextSprite(int shapeNumber)
        {
            //advance through sprites
            spriteIndices[shapeNumber]++;
            //wrap around
            if (spriteIndices[shapeNumber] >= shapeSprites[shapeNumber].Shapes.Count)
            {
                spriteIndices[shapeNumber] = 0;
            }

            //change sprite to new sprite
            shapes[shapeNumber].SpriteRenderer.sprite = shapeSprites[shapeNumber].Shapes[spriteIndices[shapeNumber]];
        }

        public void OnResetBuilderButtonClicked()
        {
            disableBuilder();
            // Both confirm and cancel re-enable the colliders; only confirm clears the shapes.
            confirmModal.SetupModal(() => { ResetBuilder(); enableBuilder(); }, () => { enableBuilder(); });
            confirmModal.showModal();
        }

        /// <summary>
        /// Nothing is saved here, so the stored data keeps the old indices until SaveTapestry runs.
        /// </summary>
        void ResetBuilder()
        {
            for (int i = 0; i < shapes.Count; i++)
            {
                shapes[i].SpriteRenderer.sprite = shapeSprites[i].Shapes[0];
                spriteIndices[i] = 0;
            }
        }

        /// <summary>
        /// Returns true when every index is 0, which includes an empty list.
        /// </summary>
        public bool isTapestryEmpty()
        {
            foreach (int i in spriteIndices)
            {
                if(i != 0)
                {
                    return false;
                }
            }
            return true;
        }

        public void disableBuilder()
        {
            foreach (SimpleBuilderShape shape in shapes)
            {
                shape.Collider.enabled = false;
            }
        }

        public void enableBuilder()
        {
            foreach (SimpleBuilderShape shape in shapes)
            {
                shape.Collider.enabled = true;
            }
        }
    }
}
