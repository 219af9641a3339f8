/*
 * Moves a clock's hour and minute hands to the DateModel time. A coroutine refreshes them every 15
 * seconds. When clicked, playEE tweens extra spin offsets, and Update redraws the hands every
 * frame until the minute tween finishes and spinOver clears the offsets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Advent.Core;
using DG.Tweening;

public class EasterEggClock : MonoBehaviour, IAdventEEClickToPlay
{
    public GameObject hourHand;
    public GameObject minuteHand;
    
    private float spinMinute, spinHour;
    private bool spinning;
    public AudioClip spinSound;
    private bool runTimeUpdate = true;


    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(timeUpdate());
    }

    // Update is called once per frame
    void Update()
    {
        if (spinning)
        {
            System.DateTime timeDef = DateModel.instance.getCurrentTime();
            moveHands(timeDef.Hour, timeDef.Minute, timeDef.Second);
        }
    }

    // Update at initial launch, and every 15 seconds
    IEnumerator timeUpdate()
    {
        while(runTimeUpdate){
            if (!spinning)
            {
                System.DateTime timeDef = DateModel.instance.getCurrentTime();
                moveHands(timeDef.Hour, timeDef.Minute, timeDef.Second);
            }
            
            yield return new WaitForSeconds(15);
        }
    }

    /// <summary>
    /// Example: 15:30:30 puts the minute hand at (30.5 / 60) × -360 = -183 degrees and the hour
    /// hand at (15.5 / 24) × -720 = -465 degrees. The -720 gives two turns per day, so the hour
    /// hand reads as on a 12-hour dial.
    /// </summary>
    void moveHands(int newHour, int newMinute, int newSecond)
    {
        float seconds = newSecond/60f;
        float CalcCurrentMinuteRot = ((newMinute + seconds) / 60f) * -360;
        float CalcCurrentHourRot = ((newHour + (newMinute / 60f)) / 24f) * -720;

        hourHand.transform.rotation = Quaternion.Euler(0f, 0f, CalcCurrentHourRot - spinHour);
        minuteHand.transform.rotation = Quaternion.Euler(0f, 0f, CalcCurrentMinuteRot + spinMinute);
    }

    /// <summary>
    /// Ignored while a spin is running. spinOver clears any leftover offsets before new tweens
    /// start from zero.
    /// </summary>
    public void playEE()
    {
        if (!spinning)
        {
            spinOver();
            spinning = true;
            // The minute hand makes three turns in 2.02 seconds and the hour hand two turns in 2
            // seconds. Only the longer minute tween ends the spin, so both offsets are finished
            // before they reset.
            DOTween.To(() => spinMinute, x => spinMinute = x, 1080f, 2.02f).OnComplete(spinOver);
            DOTween.To(() => spinHour, x => spinHour = x, 720f, 2f);

            SFXPlayer.instance.PlayOneShot(spinSound);
        }
        
    }

    void spinOver()
    {
        spinHour = 0;
        spinMinute = 0;
        spinning = false;
    }


    private void OnDestroy()
    {
        // KillAll stops every active DOTween tween in the app, not only this clock's.
        DOTween.KillAll();
    }
}
