using UnityEngine;

/* How this class works:
 * This class takes margins given by a math formula and applies them to the backgrounds and midground
 * The relative positions of the paralax to one another are uniform, regardless of the position of the camera
 * The margins will bring the paralax away from the edges, when the camera moves - revealing up to a white background at max scroll
 * In this way, the paralax are being scrolled one way, and the midground is being scrolled the other, to create a 3d look 
 */
public class ParalaxHelper : MonoBehaviour
{
    //Position Items
    private Camera cam;
    private Vector3 defaultPos;
    private Vector3 newPos;
    private Vector3 offsetPos; //Used to help us define change in position off of starting position
    public GameObject level4; //not use currently
    public GameObject level3; 
    public GameObject level2;
    public GameObject level1;
    public GameObject sky;

    //Margin Controls
    public float level4margin;
    public float level3margin;
    public float level2margin;
    public float level1margin;
    public float skymargin;
    public Vector2 worldBoundsX; //in world coordinates

    public float level3multiplier = .12f;
    public float level2multiplier = .24f;
    public float level1multiplier = .48f;
    public float skymultiplier = .48f;
    public float level4multiplier;

    private float cameraInitialSize;
    public float minZoomMultiplier = .35f;
    private float cameraZoomMultiplier;
    private float cameraOrthoHeight;
    private float cameraOrthoWidth;
    private float leftEdge, rightEdge = 0;
    public Vector2 minMaxZoom = new Vector2(2.39f, 5.4f);
    public bool noParalaxOnZoom = false;

    //Vignette Controls
    public GameObject vignette;
    public UnityEngine.Rendering.Volume GlobalVolumeRef;
    Color VignetteAlpha = new Color(1,1,1,1);
    public Vector2 vignetteScaleLimits; 


    private void Awake()
    {
        cam = GetComponent<Camera>();
        defaultPos = cam.transform.position;
        cameraInitialSize = cam.orthographicSize;
    }

    private void LateUpdate()
    {
        if (noParalaxOnZoom == true)
        {
            // Uses a fixed view height of 10.8 world units and a full multiplier, so zooming does
            // not change the parallax.
            cameraOrthoHeight = 10.8f;
            cameraZoomMultiplier = 1;
        }
        else
        {
            //gets the position of both sides of the camera which is the height(cam.orthographicSize*2) and width(cam.aspect * orthoHeight)
            cameraOrthoHeight = cam.orthographicSize * 2;
            // At the initial size the multiplier is 1, and it shrinks toward minZoomMultiplier as
            // the camera zooms in. For example, half the initial size with a minimum of 0.35 gives
            // 0.675.
            cameraZoomMultiplier = Mathf.Lerp(minZoomMultiplier, 1f, cam.orthographicSize / cameraInitialSize);
        }

        //and we multiply the ortho height by our aspect (width to height ratio) to get the cams width based on the ortho height.
        cameraOrthoWidth = cam.aspect * cameraOrthoHeight;

        //This chops off part of the screen on all sides, by moving in the matching width the camera can see
        leftEdge = worldBoundsX.x + cameraOrthoWidth / 2;
        rightEdge = worldBoundsX.y - cameraOrthoWidth / 2;

        GetOffsetFromStart();
        SetParalax();
        SetVignette();

    }

    void GetOffsetFromStart()
    {
        newPos = cam.transform.position;
        offsetPos = newPos - defaultPos;
    }

    //Changes the positions of scaled images to 'scroll' at different increments to create the parallax effect
    void SetParalax()
    {
        // Maps the camera centre from the left limit to the right limit onto -1..1. If the view is
        // as wide as the bounds, the denominator is 0.
        float percentageAcross = (newPos.x - leftEdge) / (rightEdge - leftEdge);
        float scaledPercentage = (percentageAcross * 2) - 1;

        // Every level layer must be assigned, since only sky is null-checked. The z values 0..4
        // set the draw depth.
        level4.transform.position = multiplyPosition(offsetPos, level4multiplier, scaledPercentage, level4margin, 0);
        level3.transform.position = multiplyPosition(offsetPos, level3multiplier, scaledPercentage, level3margin, 1);
        level2.transform.position = multiplyPosition(offsetPos, level2multiplier, scaledPercentage, level2margin, 2);
        level1.transform.position = multiplyPosition(offsetPos, level1multiplier, scaledPercentage, level1margin, 3);

        //only move sky in if needed
       if(sky != null)
        { 
        sky.transform.position = multiplyPosition(offsetPos, skymultiplier, scaledPercentage, skymargin, 4);
        }
    }

    Vector3 multiplyPosition(Vector3 offset, float mutliplier, float percentage, float width, float zPos)
    {
        mutliplier *= cameraZoomMultiplier;
        // X comes only from the margin times the scroll position, independent of offset.x. Y
        // follows the camera's vertical offset, scaled by layer and zoom.
        return new Vector3(width * percentage, offset.y * mutliplier, zPos);
    }

    //Resizes vignette so that viewport doesn't display outside of it
    void SetVignette()
    {
        if(vignette == null)
        {
            return;
        }

        // Gives 0 when fully zoomed in and 1 when fully zoomed out, clamped. The vignette is fully
        // opaque at 0 and fully transparent at 1.
        float orthSize = Mathf.InverseLerp(minMaxZoom.x, minMaxZoom.y, cam.orthographicSize);

        float newVignetteScaleVal = Mathf.Lerp(vignetteScaleLimits.x, vignetteScaleLimits.y, orthSize);
        // Doubles the lerped value, so the final scale ranges over twice vignetteScaleLimits.
        newVignetteScaleVal *= 2f;
        vignette.transform.localScale = new Vector3(newVignetteScaleVal, newVignetteScaleVal, newVignetteScaleVal);
        float newVignetteAlpha = Mathf.Lerp(1, 0, orthSize);
        VignetteAlpha.a = newVignetteAlpha;
        vignette.GetComponent<SpriteRenderer>().color = VignetteAlpha;
    }

    void SetBlur(float x)
    {
        GlobalVolumeRef.weight = 1-x;

    }
}
