/*
 * Shows a VideoPlayer's progress as an image fill. Clicks or drags on the bar seek both the video
 * and an SRT subtitle player to the matching point.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.EventSystems;
using SubtitltesTool;

public class ProgressBar : MonoBehaviour, IDragHandler, IPointerDownHandler
{

    public VideoPlayer vp;
    public Camera cam;
    public Image progress;
    public SRTSubtitlePlayer SRTPlayer;

    // Start is called before the first frame update
    void Start()
    {
        
    
    }
    // Update is called once per frame
    void Update()
    {
        // Waits until the frame count is known, which avoids dividing by zero; frame 150 of 600
        // fills 0.25.
        if (vp.frameCount > 0)
        {
            progress.fillAmount = (float)vp.frame / (float)vp.frameCount;
        }
    }


    public void OnDrag(PointerEventData eventData)
    {
        TrySkip(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        TrySkip(eventData);
    }

    void TrySkip(PointerEventData eventData)
    {
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(progress.rectTransform, eventData.position, cam, out Vector3 worldPoint))
        {
            Vector3[] corners = new Vector3[4];
            progress.rectTransform.GetWorldCorners(corners);

            // Corners 0 and 3 are bottom-left and bottom-right, so InverseLerp gives the clamped 0
            // to 1 position along the bar.
            float percent = Mathf.InverseLerp(corners[0].x, corners[3].x, worldPoint.x);
            SkipToPercent(percent);
        }
    }

    void SkipToPercent(float pct)
    {
        // At 0.4 of 600 frames the video jumps to frame 240, and the subtitles jump to 0.4 of the
        // length in seconds.
        var frame = vp.frameCount * pct;
        vp.frame = (long)frame;
        SRTPlayer.CurrentTime = (float)vp.length * pct;
    }
}
