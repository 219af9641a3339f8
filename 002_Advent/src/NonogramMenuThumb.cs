/*
 * Shows one level-select thumbnail for a nonogram puzzle based on saved progress, and opens the
 * puzzle when tapped. UpdatePuzzle reads the puzzle's status and star count from PlayerPrefs, then
 * sets the sprite, label, border and stars. NavigateToPuzzle depends on the isLocked value that
 * UpdatePuzzle set.
 */
using UnityEngine;
using Advent.Games.Nonogram;
using Advent.Core;
using UnityEngine.UI;
using TMPro;

public class NonogramMenuThumb : MonoBehaviour
{
    public int PuzzleNumber;
    public NonogramPuzzle MyPuzzle;
    public TextMeshProUGUI UIText;
    public Image MyImage;
    public Sprite ThumbnailLocked;
    public Sprite ThumbnailUnlocked;
    public Sprite ThumbnailSolved;
    public bool isLocked;
    public bool isSolved;
    public NonogramGameManager myManager;
    public int MyStarRanking;

    public NonogramStars LevelStarDisplay;

    public GameObject MyBorder;


    public void UpdatePuzzle()
    {
        // Saved status: 1 means unlocked, 2 means solved, and anything else, including a missing
        // key, means locked.
        var mySave = PlayerPrefs.GetInt("nonogram" + PuzzleNumber.ToString(), 0);
        switch(mySave)
        {
            case 1: //unlocked
                isLocked = false;
                isSolved = false;
                break;

            case 2: //solved
                isLocked = false;
                isSolved = true;
                break;

            default:
                isLocked = true;
                isSolved = false;
                break;
        }

            //check if first level or not
        if(PuzzleNumber == 0)
        {
            // Puzzle 0 is never locked, even when no status is saved.
            isLocked = false;
        }

        //Star ranking
        var myRank = PlayerPrefs.GetInt("nonogram" + PuzzleNumber.ToString() + "Stars", 0);
        // Stars are set even when the thumbnail ends up locked, but they are hidden in that case.
        LevelStarDisplay.SetStars(myRank);


        if (isLocked)
        {
            MyImage.sprite = ThumbnailLocked;
            UIText.text = "";
            MyBorder.SetActive(true);

            LevelStarDisplay.ToggleStarsVisiblity(false);
        }
        else if (!isSolved)
        {
            MyImage.sprite = ThumbnailUnlocked;
            // <br> is a TextMeshPro rich-text line break.
            UIText.text = "Play<br>";
            MyBorder.SetActive(false);


            LevelStarDisplay.ToggleStarsVisiblity(true);
        }
        else
        {
            MyImage.sprite = ThumbnailSolved;
            UIText.text = MyPuzzle.puzzleName + "<br>";
            MyBorder.SetActive(false);

            LevelStarDisplay.ToggleStarsVisiblity(true);
        }

               
    }    

    public void NavigateToPuzzle()
    {
        // Taps on locked thumbnails do nothing.
        if(isLocked == false)
        {
            myManager.UILoadPuzzle(MyPuzzle, PuzzleNumber);
        }
    }



    
}
