/*
 * Fills the editor's palette with one panel per pool entry in levelObjectManager and wires the
 * scroll and tab buttons. Each panel copies template and takes the pool entry name as its title,
 * GameObject name and objectKey. The interaction manager passes that key back to
 * GetPoolEntryByName when the panel is dragged into the scene. ItemPickup templates go to the
 * collectibles list in blue, Obstacle templates to the obstacles list in red, and any other kind
 * to the obstacles list in dark green.
 */
using UnityEngine;
using SkiGame;
using UnityEngine.UI;
using DG.Tweening;

public class HelicopterEditorPlaceablesPanelManager : MonoBehaviour
{
    public LevelObjectManager levelObjectManager;
    public HelicopterEditorObjectPanel template;

    public ScrollRect obstaclesScrollRect;
    public ScrollRect collectiblesScrollRect;
    public Button leftButton;
    public Button rightButton;
    public Button obstaclesButton;
    public Button collectiblesButton;

    void Start()
    {
        foreach (var poolEntry in levelObjectManager.poolEntries)
        {
            //Pick a scroll rect to place at and a color to set to
            SkiGame.LevelObject levelObject = poolEntry.pool.template.GetComponent<SkiGame.LevelObject>();
            HelicopterEditorObjectPanel panel;
            if(levelObject is ItemPickup)
            {
                panel = Instantiate(template, collectiblesScrollRect.content);
                panel.image.color = Color.blue;
            }
            else if (levelObject is Obstacle)
            {
                panel = Instantiate(template, obstaclesScrollRect.content);
                panel.image.color = Color.red;
            }
            else
            {
                panel = Instantiate(template, obstaclesScrollRect.content);
                panel.image.color = new Color(0, 0.4f, 0);
            }

            GameObject panelGameObject = panel.gameObject;
            string name;
            panel.title.text = name = panel.objectKey = poolEntry.name;
            panelGameObject.name = name;
            // SetActive(true) shows the copy even when the template itself is inactive.
            panel.gameObject.SetActive(true);
        }

        leftButton.onClick.AddListener(ScrollLeft);
        rightButton.onClick.AddListener(ScrollRight);
        obstaclesButton.onClick.AddListener(PressObstaclesButton);
        collectiblesButton.onClick.AddListener(PressCollectiblesButton);
    }

    void ScrollLeft()
    {
        // Tweens a quarter of the scroll range over 0.5 s using DOTween, clamped to 0..1, so from
        // 0.9 it goes to 1; only the obstacles list scrolls.
        obstaclesScrollRect.DOHorizontalNormalizedPos(Mathf.Clamp01(obstaclesScrollRect.horizontalNormalizedPosition - 0.25f), 0.5f);
    }

    void ScrollRight()
    {
        obstaclesScrollRect.DOHorizontalNormalizedPos(Mathf.Clamp01(obstaclesScrollRect.horizontalNormalizedPosition + 0.25f), 0.5f);
    }

    void PressObstaclesButton()
    {
        obstaclesScrollRect.gameObject.SetActive(true);
        collectiblesScrollRect.gameObject.SetActive(false);
        obstaclesButton.interactable = false;
        collectiblesButton.interactable = true;
        // Switching tabs shows one list, disables its own button so it can't be pressed again, and
        // returns both lists to the start.
        obstaclesScrollRect.horizontalNormalizedPosition = collectiblesScrollRect.horizontalNormalizedPosition = 0;
    }

    void PressCollectiblesButton()
    {
        obstaclesScrollRect.gameObject.SetActive(false);
        collectiblesScrollRect.gameObject.SetActive(true);
        obstaclesButton.interactable = true;
        collectiblesButton.interactable = false;
        obstaclesScrollRect.horizontalNormalizedPosition = collectiblesScrollRect.horizontalNormalizedPosition = 0;
    }
}
