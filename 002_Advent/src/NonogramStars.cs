/*
 * Shows a star rating by switching each image in myStars between a full and an empty sprite, and
 * can hide the whole rating.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NonogramStars : MonoBehaviour
{
    public List<Image> myStars;
    public Sprite EmptyStar;
    public Sprite FullStar;

    public void SetStars(int TotalStars)
    {
        int StarsNumber = 0;

        foreach(Image star in myStars)
        {
            // The first TotalStars images get the full sprite: 2 with three images gives full,
            // full, empty, and 0 or less leaves all of them empty.
            if(TotalStars >= StarsNumber +1)
            {
                myStars[StarsNumber].sprite = FullStar;
            }
            else
            {
                myStars[StarsNumber].sprite = EmptyStar;
            }

            StarsNumber ++;
        }

    }

    public void ToggleStarsVisiblity(bool showMe)
    {
        gameObject.SetActive(showMe);
    }

}
