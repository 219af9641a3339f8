/*
 * Records scavenger hunt finds in PlayerPrefs under sh_found, as a string of '0' and '1'
 * characters with one per day up to DateModelConfig.MAX_DAYS. foundItem reads it through
 * getFoundItems, marks a new day, shows the ScavengerPopUp, writes it back through
 * foundItemsToString, and raises showSHCongrats once getAllFound sees every day set. The popup is
 * cached statically in Start, so a tracker must have started before foundItem runs.
 * ShowMostRecentUnfound reveals Items one at a time.
 */
using System.Collections.Generic;
using Advent.Core;
using UnityEngine;
using System;

public class ScavengerHuntTracker : MonoBehaviour
{
    /// <summary>
    /// Same key string as ScavengerHuntUITracker, so both classes read and write the same stored
    /// record.
    /// </summary>
    public static string PLAYERPREF_SH_TRACKER_KEY = "sh_found";
    public static string PLAYERPREF_SH_MODAL_SHOWN_KEY = "sh_modal_shown";
    private static bool foundAll = false;

    private ScavengerHuntUI[] ScavengerUIs;
    private static ScavengerPopUp myPopUp;
    /// <summary>
    /// Shared by all instances; after ShowMostRecentUnfound it holds the count of leading found
    /// Items, which is also the index of the next item to find.
    /// </summary>
    public static int mostRecentFound = 0;

    //Home Base Tracker
    public List<ScavengerHuntFound> Items;
    public bool ShowOnlyOneItemAtATime;

    public void Start()
    {
        if (ShowOnlyOneItemAtATime)
        {
            ShowMostRecentUnfound();
        }
        myPopUp = FindObjectOfType<ScavengerPopUp>();
    }

    public static void foundItem(int day, string myName = "")
    {
        bool[] PlayerPrefsDays;

        if (PlayerPrefs.HasKey(PLAYERPREF_SH_TRACKER_KEY))
        {
            PlayerPrefsDays = getFoundItems();
        }
        else
        {
            PlayerPrefsDays = new bool[DateModelConfig.MAX_DAYS];
        }

        // Day is a 0-based index here; out-of-range or already found days are ignored, so a
        // duplicate shows no popup and writes nothing.
        if (day >= 0 && day < DateModelConfig.MAX_DAYS && !PlayerPrefsDays[day])
        {
            PlayerPrefsDays[day] = true;
            
            // Example: day 2 becomes 3 with the suffix rd, shown as 3rd December with the suffix
            // superscripted.
            myPopUp.UpdateText((day + 1) + "<sup>" + AddOrdinal(day + 1) + "</sup> December");            
            PlayerPrefs.SetString(PLAYERPREF_SH_TRACKER_KEY, foundItemsToString(PlayerPrefsDays));

            if (getAllFound())
            {
                ScavengerHuntTracker.foundAll = true;
                Advent.Core.EventManager.instance.DispatchEvent("showSHCongrats");
                Debug.Log("You have found all the scavenger hunt items!");
            }
        }
    }

    public static string AddOrdinal(int num)
    {
        // Non-positive numbers return the number itself instead of a suffix, so 0 gives "0".
        if (num <= 0) return num.ToString();

        // 11 to 13 (and 111 to 113) take th before the last-digit rule: 12 gives th, but 22 gives
        // nd.
        switch (num % 100)
        {
            case 11:
            case 12:
            case 13:
                return "th";
        }

        switch (num % 10)
        {
            case 1:
                return "st";
            case 2:
                return "nd";
            case 3:
                return "rd";
            default:
                return "th";
        }
    }

    /// <summary>
    /// False without a stored record; with one, true only if every one of the MAX_DAYS entries is
    /// set.
    /// </summary>
    public static bool getAllFound()
    {
        if (PlayerPrefs.HasKey(PLAYERPREF_SH_TRACKER_KEY))
        {
            bool[] days = getFoundItems();

            foreach (bool day in days)
            {
                if (!day)
                {
                    return false;
                }
            }
        }
        else
        {
            return false;
        }

        return true;
    }

    private static string foundItemsToString(bool[] arr)
    {
        string output = "";

        foreach (bool item in arr)
        {
            output += (item ? '1' : '0');
        }

        return output;
    }
    
    /**
     *
     * Find out which days a player found. If it returns an array of false, the player hasn't found any.
     *
     */
    public static bool[] getFoundItems()
    {
        bool[] output = new bool[DateModelConfig.MAX_DAYS];

        if (PlayerPrefs.HasKey(PLAYERPREF_SH_TRACKER_KEY))
        {
            string playerPrefString = PlayerPrefs.GetString(PLAYERPREF_SH_TRACKER_KEY);
                
            for (int i = 0; i < playerPrefString.Length; i++)
            {
                // Any character other than '0' counts as found; a stored string shorter than
                // MAX_DAYS leaves the remaining days false.
                output[i] = playerPrefString[i] == '0' ? false : true;
            }
        }

        return output;
    }
    private void UpdateFindModal()
    {
        bool[] itemsFound = getFoundItems();

        for (int i = 0; i < ScavengerUIs.Length; i++)
        {
            var ui = ScavengerUIs[i];

            if (itemsFound[ui.ScavengerDay])
            {
                ui.ApplyCurrentStatus(ScavengerUIStatus.FOUND);
            }
            else
            {
                if (DateModel.instance.CurrentCalendarDay >= ui.ScavengerDay)
                {
                    ui.ApplyCurrentStatus(ScavengerUIStatus.ACTIVE);
                }
                else
                {
                    ui.ApplyCurrentStatus(ScavengerUIStatus.INACTIVE);
                }
            }
        }
    }
    
    public bool HasItenBeenFound(int day)
    {
        bool iFound = false;

        if (PlayerPrefs.HasKey(PLAYERPREF_SH_TRACKER_KEY))
        {
            bool[] PlayerPrefsDays = getFoundItems();
            // Day must be 0 to MAX_DAYS-1 here; without the key the result is false and nothing is
            // indexed.
            iFound = PlayerPrefsDays[day];
        }

        return iFound;
    }

    public void ShowMostRecentUnfound(){
        int iterator = 0;

        // The previous count is kept in iterator, and the counter restarts from 0 for this walk.
        if (mostRecentFound != 0)
        {
            iterator = mostRecentFound;
            mostRecentFound = 0;
        }

        foreach (ScavengerHuntFound item in Items)
        {
            if (item.isFound)
            {
                // Found items stay visible unless DisappearWhenFound; such an item is shown only
                // when the running count equals the previous count, and is hidden otherwise.
                if (!item.DisappearWhenFound)
                {
                    item.gameObject.SetActive(true);
                }
                else if (iterator == mostRecentFound)
                {
                    item.gameObject.SetActive(true);
                }
                else
                {
                    item.gameObject.SetActive(false);
                }
                mostRecentFound += 1;
            }
            else
            {
                // The first unfound item is shown and the walk stops, leaving later Items
                // untouched.
                item.gameObject.SetActive(true);
                break;
            }
        }

        Debug.Log("SH - Most recent found SH item is Day " + mostRecentFound);
        // Example: with five Items and the first two found, mostRecentFound is 2 and Items[2] is
        // logged as the next to find.
        if (mostRecentFound < Items.Count)
        {
            Debug.Log("SH - Now, go find " + Items[mostRecentFound]);
        }
        else
        {
            Debug.Log("SH - You found them all!! Congratulations");
        }
    }
}
