/*
 * Swaps the highlight image's sprite to selectedSprite on Select and clears it on Unselect. Both
 * do nothing when selectedSprite is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BuilderCategoryButton : MonoBehaviour
{
    public Image selected;
    public Button frame;
    public Image icon;
    public Sprite selectedSprite;
    public TextMeshProUGUI name;

    public void Select()
    {
        if (selectedSprite)
        {
            selected.sprite = selectedSprite;
        }
        Debug.Log("select");
    }

    public void Unselect()
    {
        if (selectedSprite)
        {
            selected.sprite = null;
        }
    }
}
