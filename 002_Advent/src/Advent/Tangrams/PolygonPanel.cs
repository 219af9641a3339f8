/*
 * Represents one entry in the polygon list with buttons that raise static events carrying the
 * panel's index. Because the events are static, one handler receives clicks from every panel, and
 * each enabled panel also listens to the panel-click event itself. A click on any panel thus
 * recolours all enabled panels, highlighting only the one whose index matches.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Advent.Tangrams {
    public class PolygonPanel : PoolableGameObject {
        /// <summary>
        /// Set by the owning list to match the polygon index; every event raised here carries this
        /// value.
        /// </summary>
        public int index;
        public TMP_Text title;
        public TMP_Text description;
        public Image selectedIndicator;
        public Button panelButton;
        public Button clearButton;
        public Button deleteButton;
        public Color selectedColor;
        public Color unselectedColor;
        
        public static event Action<int> OnPanelButtonClicked;
        public static event Action<int> OnPanelClearButtonClicked;
        public static event Action<int> OnPanelDeleteButtonClicked;

        private void OnEnable()
        {
            // Subscribing only while enabled keeps panels that are disabled, such as ones back in
            // the pool, out of selection updates.
            OnPanelButtonClicked += PanelButtonHandler;
        }

        private void OnDisable()
        {
            OnPanelButtonClicked -= PanelButtonHandler;
        }
        
        public void ClickPanelButton()
        {
            OnPanelButtonClicked?.Invoke(index);
        }
        
        public void ClickClearButton()
        {
            OnPanelClearButtonClicked?.Invoke(index);
        }

        public void ClickDeleteButton()
        {
            OnPanelDeleteButtonClicked?.Invoke(index);
        }

        public void PanelButtonHandler(int index)
        {
            // The parameter shadows the field, so this.index is needed to compare the panel's own
            // index with the clicked one.
            SetPanelSelection(this.index == index);
        }

        public void SetPanelSelection(bool selected)
        {
            selectedIndicator.color = selected ? selectedColor : unselectedColor;
        }
    }
}
