/*
 * Zooms the main scene camera in and out with DOTween on each Zoom call. It tweens the
 * orthographic size and the parallax layer multipliers on ParalaxHelper, hides or reshows a list
 * of objects, and tells BaubleManager about the zoom state. Awake captures the parallax
 * multipliers the scene starts with, and ZoomOut tweens back to them.
 */
using Advent.Core;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;



public class MainSceneScrollingCamera : ScrollingSceneCamera
{
    private Camera cam;
    private bool isZoomedIn = false;
    public ParalaxHelper paralax;
    public BaubleManager baubleManager;

    /// <summary>
    /// Zoomed-in parallax targets: x for sky, y for level 1, z for level 2.
    /// </summary>
    public Vector3 zoomMultipler;
    public List<GameObject> ObjectsToHideOnZoom;

    private Vector3 defaultZoomMultipler;
    public float zoomDuration = 1f;

    public Vector3 zoomMargin;
    private Vector3 defaultMargin;

    /// <summary>
    /// Seconds spent zoomed in; Update adds to it only while zoomed, and ZoomOut resets it to zero.
    /// </summary>
    private float timeInZoomedState = 0;
    public AudioClip _zoom_AudioClip;

    private void Awake()
    {
        cam = GetComponent<Camera>();

        // Must run before any zoom, because ZoomOut returns to these values.
        defaultZoomMultipler = new Vector3(paralax.skymultiplier, paralax.level1multiplier, paralax.level2multiplier);
        defaultMargin = new Vector3(paralax.level1margin, paralax.level2margin, paralax.level3margin);
    }

    private void Update()
    {
        if (isZoomedIn)
        {
            timeInZoomedState += Time.deltaTime;
        }
    }

    public void Zoom()
    {
        // The sound plays on every call, even when the toggle below is skipped.
        SFXPlayer.instance.PlayOneShot(_zoom_AudioClip);

        // DOOrthoSize tweens use the camera as their target. While a zoom is still animating,
        // further calls change nothing, so the state cannot flip halfway through.
        if (!DOTween.IsTweening(cam))
        {
            //If we're not zoomed in,
            if (!isZoomedIn)
            {
                foreach (GameObject g in ObjectsToHideOnZoom)
                {
                    g.SetActive(false);
                }
                //zoom in
                ZoomIn();
            }
            else
            {
                //otherwise zoom out
                foreach (GameObject g in ObjectsToHideOnZoom)
                {
                    // The upsell button is shown again unless on desktop or once the full calendar
                    // is unlocked; then it stays hidden.
                    if (g.name == "UpsellButton")
                    {
                        //Edge case In-App purchase
                        if (SystemInfo.deviceType == DeviceType.Desktop || AccessControl.FullCalendarExperienceUnlocked()) {
                            g.SetActive(false);
                        }
                        else {
                            g.SetActive(true);
                        }
                    }
                    else
                    {
                        g.SetActive(true);
                    }
                }
                ZoomOut();
            }
        }
    }

    public void ZoomIn()
    {
        // minMaxZoom.x is the smaller, zoomed-in orthographic size.
        cam.DOOrthoSize(paralax.minMaxZoom.x, zoomDuration);

        // The camera only moves down to y = -4.2 when it sits above that; positions already at or
        // below -4.2 are kept. ZoomOut does not move it back.
        if (cam.transform.localPosition.y > -4.2f)
        {
            cam.transform.DOMoveY(-4.2f, zoomDuration);
        }
         
        isZoomedIn = true;
        // BaubleManager is told about the zoom at the start of ZoomIn, but on zoom out only when
        // the size tween finishes, through HideDOF.
        baubleManager.IsZoomed = true;
        baubleManager.ZoomBaubleToggle();

        DOTween.To(() => paralax.skymultiplier, x => paralax.skymultiplier = x, zoomMultipler.x, zoomDuration);
        DOTween.To(() => paralax.level1multiplier, x => paralax.level1multiplier = x, zoomMultipler.y, zoomDuration);
        DOTween.To(() => paralax.level2multiplier, x => paralax.level2multiplier = x, zoomMultipler.z, zoomDuration);
    }

    public void ZoomOut()
    {
        // minMaxZoom.y is the larger, zoomed-out size.
        cam.DOOrthoSize(paralax.minMaxZoom.y, zoomDuration).OnComplete(HideDOF);
        
        isZoomedIn = false;
        timeInZoomedState = 0;
        
        DOTween.To(() => paralax.skymultiplier, x => paralax.skymultiplier = x, defaultZoomMultipler.x, zoomDuration);
        DOTween.To(() => paralax.level1multiplier, x => paralax.level1multiplier = x, defaultZoomMultipler.y, zoomDuration);
        DOTween.To(() => paralax.level2multiplier, x => paralax.level2multiplier = x, defaultZoomMultipler.z, zoomDuration);
    }

    void HideDOF()
    {
        baubleManager.IsZoomed = false;
        baubleManager.ZoomBaubleToggle();
    }

    public void OnDestroy()
    {
        DOTween.KillAll();
    }

}
