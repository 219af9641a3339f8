/*
 * Highlights this button of a two-button pair and returns the other button to its standard colour,
 * with that button's border hidden.
 */
using Advent;
using Advent.Games.Nonogram;
using UnityEngine;
using UnityEngine.UI;

public class NonogramMobileControls : MonoBehaviour
{
    public Color StandardColor;
    public Color SelectedColor;

    public Image myButton;
    public Image otherButton;

    public GameObject Border;
    public GameObject OtherBorder;

    public void SetSelected()
    {
        myButton.color = SelectedColor;
        otherButton.color = StandardColor;

        Border.SetActive(true);
        OtherBorder.SetActive(false);

    }

}
