/*
 * Holds references to the editor's data manager and UI manager.
 */
using UnityEngine;

public class HelicopterEditorController : MonoBehaviour
{
    public HelicopterEditorDataManager dataManager;
    public HelicopterEditorUIManager uiManager;
}
