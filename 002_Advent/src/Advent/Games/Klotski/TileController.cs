using UnityEngine;
using UnityEngine.EventSystems;

namespace Advent.Games.Klotski
{
    /// <summary>
    /// Board cell that forwards clicks to the level editor; in scenes without an editor the click
    /// does nothing.
    /// </summary>
    public class TileController : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            // The instance is null when no LevelCreationManager has run Awake.
            if (LevelCreationManager.instance != null)
            {
                LevelCreationManager.instance.TileSelected(this);
            }
        }

        // Start is called once before the first execution of Update after the MonoBehaviour is created
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
