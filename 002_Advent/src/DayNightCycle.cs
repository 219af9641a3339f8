/*
 * Tints scene sprites, particle colours and clip tints by time of day, and turns a sun-and-moon
 * rig to match. A coroutine started in Start runs for the object's life. In real-time mode it
 * reads the clock from DateModel every 15 seconds; otherwise it re-applies manualTime every 0.1
 * seconds. Both paths turn their input into a day fraction from 0 to 1 plus an hour angle, then
 * call applyCurrentState. That method evaluates each gradient at the fraction and writes the
 * result to its matching object list. UIControl switches to manual time, and UIBlizzard switches
 * the ApplyColorTint components on the sky, background and foreground lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Advent.Core;
using FTRuntime;

public class DayNightCycle : MonoBehaviour
{
    [Header("Gradients")]
    [Tooltip("Color gradient over time for background group")]
    public Gradient backgroundGradient;
    [Tooltip("Color gradient over time for foreground group")]
    public Gradient foregroundGradient;
    [Tooltip("Alpha gradient over time for alpha group - black and white only")]
    public Gradient alphaGradient;
    [Tooltip("Alpha gradient over time for objects only appearing during dusk/sunrise")]
    public Gradient auroraGradient;
    [Tooltip("2026 Only - Alpha gradient for the Aurora")]
    public Gradient alphaSunsetGradient;
    [Tooltip("Color gradient over time for snow particles")]
    public Gradient snowNightGradient;
    [Tooltip("Color gradient over time for darkened windows")]
    public Gradient windowGradient;
    [Tooltip("Color gradient over time for sky illuminated items")]
    public Gradient skyGradient;
    [Tooltip("Color gradient over time for walkers in far back")]
    public Gradient silhouetteGradient;
    [Tooltip("Color gradient over time for the sky at sunset")]
    public Gradient sunsetSkyGradient;

    /// <summary>
    /// Scratch colour that every step of applyCurrentState overwrites in turn, so after a call it
    /// only holds the value of the last step that ran.
    /// </summary>
    private Color currentColor;
    
    [Header("Object Groups")]
    [Tooltip("Objects further away, to tint with backgroundGradient")]
    public List<SpriteRenderer> backgroundArray;
    [Tooltip("Objects near to camera, to tint with foregroundGradient")]
    public List<SpriteRenderer> foregroundArray;
    [Tooltip("Secondary Array for above, to keep things from getting too long")]
    public List<SpriteRenderer> foregroundAnimation;
    [Tooltip("SWFClip stuff")]
    public List<FTRuntime.SwfClip> AuroraFlash;
    [Tooltip("Objects hidden during the night")]
    public List<SpriteRenderer> ShowAtSunset;
    [Tooltip("Objects that appear at night")]
    public List<SpriteRenderer> alphaArray;
    [Tooltip("Windows that can go dark")]
    public List<SpriteRenderer> windowArray;
    [Tooltip("sky-lit objects")]
    public List<SpriteRenderer> skyArray;
    [Tooltip("silhouette objects")]
    public List<SpriteRenderer> silhouetteArray;
    [Tooltip("silhouette objects")]
    public List<SpriteRenderer> sunsetSkyArray;
    [Tooltip("Reference to snow particle engine")]
    public List<ParticleSystem> snowParticles;
       


    [Header("Sun and Moon")]
    [Tooltip("Reference to Sun and Moon GameObject")]
    public GameObject SunMoon;
    [Tooltip("Reference to Moon in above object")]
    public GameObject Moon;
    [Tooltip("Reference to Sun in above object")]
    public GameObject Sun;

    /// <summary>
    /// Chooses the coroutine branch and also the clock CheckTime reads: the DateModel hour when
    /// true, the hour derived from manualTime when false.
    /// </summary>
    public bool useRealTime;
    [HideInInspector]
    public float manualTime;
    private int currentAlpha;
    /// <summary>
    /// Kept so OnDestroy can stop this exact coroutine.
    /// </summary>
    private IEnumerator coroutine;

    /// <summary>
    /// Loop condition for timeUpdate; it starts true and nothing in this class clears it, so the
    /// loop runs until the coroutine is stopped.
    /// </summary>
    private bool runTimeUpdate = true;
    // Start is called before the first frame update
    void Start()
    {
        coroutine = timeUpdate();
        StartCoroutine(coroutine);
    }

    // Update at initial launch, then every 15 seconds in real time or every 0.1 seconds in manual time
    IEnumerator timeUpdate()
    {
        while(runTimeUpdate){
            System.DateTime timeDef = DateModel.instance.getCurrentTime();

            // Manual mode re-applies manualTime every 0.1 seconds. Real-time mode re-reads the
            // clock only every 15 seconds, so the scene can lag the clock by up to 15 seconds.
            if (!useRealTime)
            {
                applyCurrentStateDebug(manualTime);
                yield return new WaitForSeconds(.1f);
            }
            else
            {
                applyCurrentStateRealTime(timeDef.Hour, timeDef.Minute, timeDef.Second);
                yield return new WaitForSeconds(15);
            }
        }
    }


    /// <summary>
    /// dayPercentage runs from 0 at midnight through 0.5 at noon, following the mapping in
    /// applyCurrentStateRealTime. hourAngle is the Z rotation in degrees for SunMoon. Each group
    /// below is coloured independently, so the order of the blocks does not matter.
    /// </summary>
    public void applyCurrentState(float dayPercentage, float hourAngle)
    {
        //set color of background objects
        currentColor = backgroundGradient.Evaluate(dayPercentage);
        foreach (SpriteRenderer sprite in backgroundArray) {
            sprite.color = currentColor;
        }

        //set color of foreground objects
        currentColor = foregroundGradient.Evaluate(dayPercentage);
        foreach (SpriteRenderer sprite in foregroundArray)
        {
            sprite.color = currentColor;
        }
        // The secondary foreground list gets the same colour as foregroundArray.
        foreach (SpriteRenderer sprite in foregroundAnimation)
        {
            sprite.color = currentColor;
        }

        //show items at sunset only
        foreach (SpriteRenderer sprite in ShowAtSunset)
        {
            // Keeps the sprite's own RGB and only replaces alpha, read from the red channel of
            // alphaSunsetGradient, so that gradient works as a greyscale opacity curve.
            currentColor = sprite.color;
            currentColor.a = alphaSunsetGradient.Evaluate(dayPercentage).r;
            sprite.color = currentColor;
        }

        //set alpha objects
        currentColor = new Color(1, 1, 1, alphaGradient.Evaluate(dayPercentage).r);
        foreach (SpriteRenderer sprite in alphaArray)
        {
            sprite.color = currentColor;
        }

        //Aurora Shimmer magical
        currentColor = new Color(1, 1, 1, auroraGradient.Evaluate(dayPercentage).r);
        // SwfClip tint takes white RGB with alpha from the red channel of auroraGradient, so the
        // aurora clips fade in and out without changing hue.
        foreach (SwfClip item in AuroraFlash)
        {
            item.tint = currentColor;
        }

        //Set colors for windows
        currentColor = windowGradient.Evaluate(dayPercentage);
        foreach (SpriteRenderer sprite in windowArray){
            // Windows carrying TintUntilDay whose dayReached is set are forced to plain white, so
            // they stay lit at any hour; every other window follows windowGradient.
            if(sprite.gameObject.GetComponent<TintUntilDay>())
            {
                if (sprite.gameObject.GetComponent<TintUntilDay>().dayReached)
                {
                    sprite.color = Color.white;
                }
                else
                {
                    sprite.color = currentColor;
                }
            }
            else
            {
                sprite.color = currentColor;
            }
            
        }

        // Sky Gradient for buildings
        foreach (SpriteRenderer sprite in skyArray)
        {
            // Only RGB comes from skyGradient; the sprite's current alpha is kept, so any fade
            // applied elsewhere survives the tint.
            currentColor = new Color(skyGradient.Evaluate(dayPercentage).r, skyGradient.Evaluate(dayPercentage).g, skyGradient.Evaluate(dayPercentage).b, sprite.color.a);
            sprite.color = currentColor;
        }

        //Silhouette Gradient
        currentColor = silhouetteGradient.Evaluate(dayPercentage);
        foreach (SpriteRenderer sprite in silhouetteArray)
        {
            sprite.color = currentColor;
        }

        currentColor = sunsetSkyGradient.Evaluate(dayPercentage);
        foreach (SpriteRenderer sprite in sunsetSkyArray)
        {
            sprite.color = currentColor;
        }

        //snow/rain gradient
        if (snowParticles.Count != 0)
        {
            foreach (var item in snowParticles)
            {
                // colorOverLifetime is a Unity module struct that writes through to its particle
                // system, so setting enabled and color on this local copy takes effect.
                var col = item.colorOverLifetime;
                col.enabled = true;

                Gradient grad = new Gradient();
                currentColor = snowNightGradient.Evaluate(dayPercentage); // color for snow/rain at night
                grad.SetKeys(new GradientColorKey[] { new GradientColorKey(currentColor, 0.0f), new GradientColorKey(Color.white, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1f, 0.86f), new GradientAlphaKey(0f, 1.0f) });
                col.color = grad;
            }
        }
        
            
        // SunMoon is optional. When it is set, Moon must be set too, because MoonTilt uses it
        // without a check.
        if (SunMoon)
        {
            // Example: noon gives dayPercentage 0.5 and an hourAngle of 180 degrees.
            SunMoon.transform.rotation = Quaternion.Euler(0f, 0f, hourAngle);

            MoonTilt();
        }
        
        

    }

    /// <summary>
    /// Only active objects that carry ApplyColorTint are changed. turnOn calls ApplyColor and false
    /// calls HideColor, then TintActive records the state. Inactive objects keep their previous
    /// flag.
    /// </summary>
    void BlizzardTint(List<SpriteRenderer> myList, bool turnOn)
    {
        {
            foreach (SpriteRenderer sprite in myList)
            {
                if (sprite.gameObject.activeSelf)
                {
                    if (turnOn)
                    {
                        if (sprite.GetComponent<ApplyColorTint>())
                        {
                            sprite.GetComponent<ApplyColorTint>().ApplyColor();
                        }
                    }
                    else
                    {
                        if (sprite.GetComponent<ApplyColorTint>())
                        {
                            sprite.GetComponent<ApplyColorTint>().HideColor();
                        }
                    }
                    if (sprite.GetComponent<ApplyColorTint>())
                    {
                        sprite.GetComponent<ApplyColorTint>().TintActive = turnOn;
                    }

                }
            }
        }
    }
    /// <summary>
    /// Only hour and minute feed the result; newSecond is not used. Example: 18:30 gives logTime
    /// 18.5, dayPercent 18.5 / 24 ≈ 0.771 and hourAngle 277.5 degrees.
    /// </summary>
    public void applyCurrentStateRealTime(int newHour, int newMinute, int newSecond)
    {
        float dayPercent;
        float logTime = newHour + (newMinute / 60f);

        // Determine the fraction of the day elapsed
        dayPercent = logTime / 24f;

        float hourAngle = (newHour + (newMinute / 60f)) / 24 * 360f; 

        applyCurrentState(dayPercent, hourAngle);

    }
    public void applyCurrentStateDebug(float dayPercentage)
    {
        // Same mapping as real time: 0.25 (06:00) gives 90 degrees.
        float hourAngle = dayPercentage * 360;
        
        applyCurrentState(dayPercentage, hourAngle);
    }

    public void MoonTilt()
    {
        // Sets the moon's world rotation back to zero after its parent turns, so the moon stays
        // upright while it orbits.
        Moon.transform.eulerAngles = new Vector3(0, 0, 0);
    }

    /// <summary>
    /// Switches permanently to manual time until something sets useRealTime again. It applies the
    /// new value at once instead of waiting for the next 0.1-second tick.
    /// </summary>
    public void UIControl(float f)
    {
        useRealTime = false;
        manualTime = f;
        applyCurrentStateDebug(manualTime);

    }

    private void OnDestroy()
    {
        if (coroutine != null) //StopCoroutine is being called on a null outer instance by destruction of the scene
        {
            StopCoroutine(coroutine);
        }
    }
    /// <summary>
    /// Only the sky, background and foreground lists take part; other groups are not touched.
    /// </summary>
    public void UIBlizzard(bool b)
    {
        BlizzardTint(skyArray, b);
        BlizzardTint(backgroundArray, b);
        BlizzardTint(foregroundArray, b);
        
    }
       /// <summary>
       /// Re-applies the state for the current DateModel time at once, whatever useRealTime is. In
       /// manual mode the next tick overwrites it within 0.1 seconds.
       /// </summary>
       public void triggerBlizzard()
    {
            System.DateTime timeDef = DateModel.instance.getCurrentTime();
            applyCurrentStateRealTime(timeDef.Hour, timeDef.Minute, timeDef.Second);
    }

    /// <summary>
    /// Both bounds are inclusive whole hours. For example, (18, 23) is true from 18:00 to 23:59. A
    /// range that wraps past midnight, such as (22, 2), never matches.
    /// </summary>
    public bool CheckTime(Vector2 ShowBetweenHours)
    {
        int currentHour;
        if (useRealTime)
        {
            currentHour = DateModel.instance.getCurrentTime().Hour;
            if (currentHour >= ShowBetweenHours.x && currentHour <= ShowBetweenHours.y)
            {
                return true;
            }
        }
        else
        {
            currentHour = GetHourFromPercentage(manualTime);
            if (currentHour >= ShowBetweenHours.x && currentHour <= ShowBetweenHours.y)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Example: 0.76 gives floor(18.24) = 18. An input of exactly 1.0 gives 24.
    /// </summary>
    int GetHourFromPercentage(float percentElapsed)
    {
        return (int)Mathf.Floor(24 * percentElapsed);
    }
}
