/*
 * At Start, resets the sprite to white and sets dayReached once the calendar day is past
 * tintUntilDay, or once that day's activity at index tintUntilDay-1 was visited; the short-circuit
 * skips the indexing when the day has already passed.
 */
using UnityEngine;
using Advent.Core;

public class TintUntilDay : MonoBehaviour
{
    public int tintUntilDay;
    Color myColor = new Color(20,41,63,178);
    Color normalColor = new Color(1,1,1,1);
    private SpriteRenderer mySpriteRenderer;
    public bool dayReached;

    void Awake()
    {
        mySpriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Start is called before the first frame update
    void Start()
    {
        if(DateModel.instance.CurrentCalendarDay>tintUntilDay||DateModel.instance.VisitedActivities[tintUntilDay-1])
        {
            mySpriteRenderer.color = normalColor;
            dayReached = true;
        }
        else
        {
            dayReached = false;
        }
    }

}
