/*
 * UI tile; objectKey holds the pool entry name a drag from it spawns.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HelicopterEditorObjectPanel : MonoBehaviour
{
    public Image image;
    public string objectKey;
    public TMP_Text title;
}
