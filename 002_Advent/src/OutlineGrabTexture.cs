using UnityEngine;

/// <summary>
/// Captures the canvas through its camera into a texture shown in the raw image, repeated every
/// frame.
/// </summary>
public class OutlineGrabTexture : MonoBehaviour
{
    public Camera cam;
    public float width = 1080;
    public float height = 1080;
    private Texture2D savedOutputImage;
    public Canvas myCanvas;
    public UnityEngine.UI.RawImage myRawImage;

    private void LateUpdate()
    {
        MakeOutline();
    }

    public void MakeOutline()
    {
        GenerateOutputTexture();
    }

    public void GenerateOutputTexture()
    {
        // The canvas is switched to camera space so cam.Render includes it, and the raw image is
        // hidden so the previous capture is not drawn into the new one.
        PrepSnowflakeCanvasForCapture();

        // gen new camera tex
        int width_max = (int)Mathf.Max(width, 1);
        // Sizes are clamped to at least 1 pixel because a zero-sized render texture cannot be
        // created.
        int height_max = (int)Mathf.Max(height, 1);
        RenderTexture rt = RenderTexture.GetTemporary(width_max, height_max, 16);

        // save active camera tex
        RenderTexture currentActiveRT = RenderTexture.active;
        RenderTexture.active = rt;

        // set intermediate aspect ratio to match to actual texture
        float oldAspect = cam.aspect;
        // Uses the unclamped floats, so a height of 0 gives an infinite or NaN aspect even though
        // the texture itself was clamped.
        cam.aspect = width / height;
        // render out intermediate camera tex with correct aspect
        RenderTexture oldRt = cam.targetTexture;
        cam.targetTexture = rt;
        cam.Render();
        // Aspect and target are restored at once so the camera draws normally for the rest of the
        // frame.
        cam.aspect = oldAspect;
        cam.targetTexture = oldRt;

        // destroy old copy
        if (myRawImage.texture)
        {
            // A fresh texture is built every frame, so the previous one must be destroyed here or
            // one texture leaks per frame.
            Destroy(myRawImage.texture);
        };
        // copu intermediate camera tex to new output texture
        Texture2D outputTexture = new Texture2D(rt.width, rt.height, TextureFormat.RGBA32, false);
        // ReadPixels reads from RenderTexture.active, which is still rt at this point, so this
        // must run before the active target is restored.
        outputTexture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        outputTexture.Apply();
        myRawImage.texture = outputTexture;

        // revert back to actual camera
        RenderTexture.active = currentActiveRT;
        // The temporary texture goes back to the pool only after its pixels are copied out.
        RenderTexture.ReleaseTemporary(rt);

        ResetSnowflakeCanvasAfterCapture();
    }

    public void PrepSnowflakeCanvasForCapture()
    {
        // The world camera is only consulted in camera space, and the reset below leaves it
        // assigned.
        myCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        myCanvas.worldCamera = cam;
        myRawImage.gameObject.SetActive(false);
    }

    public void ResetSnowflakeCanvasAfterCapture()
    {
        myCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        myRawImage.gameObject.SetActive(true);
    }
}
