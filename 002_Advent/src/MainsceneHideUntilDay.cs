/*
 * Shows or hides three lists of objects once in Start, depending on whether the item's calendar
 * day counts as reached.
 */
using System.Collections.Generic;
using UnityEngine;
using Advent.Core;

public class MainsceneHideUntilDay : MonoBehaviour
{
    public int hideUntilDay;
    public List<GameObject> ShowBeforeBauble;
    public List<GameObject> ShowAfterBauble;
    public List<GameObject> AlwaysShow;
    // Start is called before the first frame update
    void Start()
    {
        int currentDay = DateModel.instance.CurrentCalendarDay;

        bool itemDayReached;

        // A hideUntilDay of 0 means always reached. Otherwise day N reads VisitedActivities at
        // index N - 1.
        if (hideUntilDay == 0)
        {
            itemDayReached = true;
        }
        else
        {
            itemDayReached = DateModel.instance.VisitedActivities[hideUntilDay - 1];
        }

        // A later calendar day also counts as reached. For example, with hideUntilDay 5, day 7
        // reaches it even if unvisited, but day 5 only does so if visited.
        if (currentDay > hideUntilDay | itemDayReached == true)
        {
            itemDayReached = true;
        }

        // The lists are only changed when this object is itself active.
        if (this.gameObject.activeSelf)
        {
            LoopThroughList(ShowBeforeBauble, !itemDayReached);
            LoopThroughList(ShowAfterBauble, itemDayReached);
            LoopThroughList(AlwaysShow, true);
        }
    }

    private void LoopThroughList(List<GameObject> myList, bool activeState)
    {
        foreach (GameObject item in myList)
        {
            item.SetActive(activeState);
        }
    }


}
