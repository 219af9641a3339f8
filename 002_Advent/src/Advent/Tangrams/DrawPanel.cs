/*
 * Keeps a list of UI panels in step with the polygon drawer's polygons: the fixed puzzle panel for
 * polygon 0 and pooled hole panels for the rest. UpdatePanels runs on Start and on every
 * onPolygonsUpdated. It first grows or trims the list to the polygon count, then writes each
 * panel's index, title, vertex count and selection. Clicks raised by any PolygonPanel arrive
 * through static events carrying that index and are forwarded to the drawer, so panel and polygon
 * indices must stay equal.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Advent.Tangrams
{

    public class DrawPanel : MonoBehaviour
    {

        public TangramEditorPolygonDrawer polygonDrawer;

        [Header("Polygon Panels")]
        public PolygonPanel puzzlePanel;
        public Transform holePanelParent;
        public ObjectPool holePanelPool;

        /// <summary>
        /// Index 0 is always the inspector-assigned puzzlePanel, added in Awake; every later entry
        /// comes from holePanelPool.
        /// </summary>
        private List<PolygonPanel> panels = new List<PolygonPanel>();

        private void Awake()
        {
            // These events are static and shared by every PolygonPanel, so they must be
            // unsubscribed in OnDestroy or a destroyed DrawPanel would still be called.
            PolygonPanel.OnPanelButtonClicked += SwitchPolygonIndex;
            PolygonPanel.OnPanelClearButtonClicked += ClearPolygon;
            PolygonPanel.OnPanelDeleteButtonClicked += DeletePolygon;
            polygonDrawer.onPolygonsUpdated += UpdatePanels;
            // The storage transform is set before the pool is filled so the initial pooled panels
            // are created under the hole list.
            holePanelPool.storageTransform = holePanelParent;
            holePanelPool.FillPoolWithInitialObjects();
            panels.Add(puzzlePanel);
        }

        private void Start()
        {
            UpdatePanels();
        }

        private void OnDestroy()
        {
            PolygonPanel.OnPanelButtonClicked -= SwitchPolygonIndex;
            PolygonPanel.OnPanelClearButtonClicked -= ClearPolygon;
            PolygonPanel.OnPanelDeleteButtonClicked -= DeletePolygon;
            polygonDrawer.onPolygonsUpdated -= UpdatePanels;
        }

        public void AddHole()
        {
            // The panel is added before the polygon; if the polygon count has not risen by the
            // next UpdatePanels, MatchPanelsToPolys trims the extra panel again.
            AddPanel();
            polygonDrawer.AddPolygon();
        }
        
        public void UpdatePanels()
        {
            MatchPanelsToPolys();

            for (int i = 0; i < polygonDrawer.polygons.Count; i++)
                {
                // Polygon 0 is the puzzle outline and every later polygon is a hole, so for
                // example index 2 is titled "Hole 2".
                bool isMainPiece = i == 0;
                var panel = panels[i];
                
                panel.index = i;
                panel.title.text = isMainPiece ? "Puzzle" : $"Hole {i}";
                panel.description.text = $"Verts: {polygonDrawer.polygons[i].vertices.Count}";
                panel.deleteButton.interactable = !isMainPiece;
                panel.SetPanelSelection(polygonDrawer.currentPolygonIndex == i);
                // Hole panels live under holePanelParent without the puzzle panel, so polygon i
                // sits at sibling i-1 there, for example hole 1 first.
                if (!isMainPiece) panel.transform.SetSiblingIndex(i-1);
            }
        }

        private void MatchPanelsToPolys()
        {
            // At least one panel is kept even with zero polygons, so the puzzle panel at index 0
            // is never removed by RemovePanel.
            int targetPanelCount = Mathf.Max(1, polygonDrawer.polygons.Count);

            while (panels.Count < targetPanelCount)
            {
                AddPanel();
            }

            while (panels.Count > targetPanelCount)
            {
                RemovePanel();
            }
        }
        
        private void AddPanel()
        {
            PolygonPanel newPanel = (PolygonPanel)holePanelPool.GetInstanceFromPool();
            newPanel.transform.SetParent(holePanelParent, false);
            panels.Add(newPanel);
        }

        private void RemovePanel()
        {
            // Removing from the end keeps the remaining panels at the same indices as their
            // polygons.
            PolygonPanel lastPanel = panels[panels.Count - 1];
            panels.Remove(lastPanel);
            lastPanel.ReturnToPool();
        }
        private void SwitchPolygonIndex(int index)
        {
            polygonDrawer.SwitchPolygonIndex(index);
        }

        private void ClearPolygon(int index)
        {
            polygonDrawer.ClearPolygonVertices(index);
        }

        private void DeletePolygon(int index)
        {
            polygonDrawer.DeletePolygon(index);
        }
    }
}
