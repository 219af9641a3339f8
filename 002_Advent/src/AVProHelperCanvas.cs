/*
 * Drives an AVPro Video media player for one video. It picks a rendition (HLS, MP4 or WebM) from a
 * saved preference, opens it without autoplay, attaches subtitles, and switches the overlay UI as
 * player events arrive. VideoPlayerInitialize must run after the link fields are filled in; it
 * scales the canvas, registers OnMediaPlayerEvent and fades background music out, while OnDisable
 * removes the listener and fades the music back in. ChangeStreamingOption reopens the media in
 * another format and stores the choice under the same PlayerPrefs key that initialization reads.
 */
using RenderHeads.Media.AVProVideo;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;

public class AVProHelperCanvas : MonoBehaviour
{
    //--------------------BASIC VIDEO SCENE INITIALIZE---------------------
    public MediaPlayer _mediaPlayer;
    public GameObject helperCanvas;
    public RectTransform safeRect;
    //Player controls and buttons
    public GameObject GlobalUI;
    public GameObject PreparingVideo;
    public GameObject VideoLoaded;
    public GameObject SubtitleObject;
    public GameObject SubtitleBG;
    public GameObject SubtitleText;
    public GameObject WindowsWebMButton;
    //-----------------------VIDEO PLAYER SET LINKS AND TIMESTAMPS-------------------
    public string HLS_Link;
    public string MP4_Link;
    public string WebM_Link;
    public string SRT_SubPath;
    /// <summary>
    /// Used only when nothing has been saved under VideoPreferredStreamingOption; a value other
    /// than HLS, MP4 or WebM makes initialization open the HLS link.
    /// </summary>
    public string defaultStreamingOption = "MP4"; //Sets the type of video to load and play up to start
    //-----------------------VIDEO PLAYER EXTRAS-----------------------
    public RectTransform ClickToStartPosGroup;
    public TextMeshProUGUI ClickToStartText;
    public GameObject ClickToStartGlow;
    public Image ClickToStartGlowImage;
    public Camera mainCamera;

    //---------------VIDEO SETTINGS STREAMING OPTIONS------------------

    public Text HLS_Check;
    public Text MP4_Check; //Please turn this one off or set to false at start if you only have one option to check for
    public Text WebM_Check; //Please turn this one off or set to false at start if you only have one option to check for

    /// <summary>
    /// Reset to false on every initialization, so subtitles start hidden even when an SRT path is
    /// loaded; ToggleSubtitles flips it.
    /// </summary>
    private bool subtitleON;
    /// <summary>
    /// Lets ChangeStreamingOption skip reopening the rendition that is already loaded.
    /// </summary>
    private string currentStreamingOption;
    
    void OnEnable()
    {
 
    }

    public void VideoPlayerInitialize()
    {
 
        scaleVideoPlayerCanvas();
        // A choice stored by ChangeStreamingOption overrides the inspector default.
        currentStreamingOption = PlayerPrefs.GetString("VideoPreferredStreamingOption", defaultStreamingOption);
        SetCheckMark(currentStreamingOption);
        subtitleON = false;
        
        if (_mediaPlayer != null)
        {
            switch (currentStreamingOption)
            {
                case "HLS":
                    // autoPlay is off, so nothing plays until forceVideoPlayerPlay calls Play.
                    _mediaPlayer.OpenMedia(new MediaPath(HLS_Link, MediaPathType.AbsolutePathOrURL), autoPlay: false);
                    break;
                case "MP4":
                    _mediaPlayer.OpenMedia(new MediaPath(MP4_Link, MediaPathType.AbsolutePathOrURL), autoPlay: false);
                    break;
                case "WebM":
                    if (WebM_Link == "")
                    {
                        return;
                    }

                    _mediaPlayer.OpenMedia(new MediaPath(WebM_Link, MediaPathType.AbsolutePathOrURL), autoPlay: false);
                    break;
                default:
                    _mediaPlayer.OpenMedia(new MediaPath(HLS_Link, MediaPathType.AbsolutePathOrURL), autoPlay: false);
                    break;
            }
            // The handler drives the PreparingVideo, VideoLoaded and GlobalUI panels; OnDisable
            // removes it again.
            _mediaPlayer.Events.AddListener(OnMediaPlayerEvent);
            SetSubtitleVis();
            if (SRT_SubPath != string.Empty)
            {
                // The subtitle track loads here but stays invisible until subtitleON is set.
                _mediaPlayer.EnableSubtitles(new MediaPath(SRT_SubPath, MediaPathType.AbsolutePathOrURL));
            }
        }
        // Paired with FadeInMusicPlayerVolume in OnDisable, so background music ducks while this
        // player is active.
        MusicPlayer.FadeOutMusicPlayerVolume();
    }

    void OnDisable()
    {
        if (_mediaPlayer != null)
        {
            _mediaPlayer.Events.RemoveListener(OnMediaPlayerEvent);
        }
        MusicPlayer.FadeInMusicPlayerVolume();
    }
   
    /// <summary>
    /// ReadyToPlay swaps the preparing panel for the loaded one, Started hides all three overlay
    /// panels for playback, and FinishedPlaying brings GlobalUI back when the video ends.
    /// </summary>
    void OnMediaPlayerEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode)
    {
        switch (et)
        {
            case MediaPlayerEvent.EventType.ReadyToPlay:

                SetSubtitleVis();
                VideoLoaded.SetActive(true);
                PreparingVideo.SetActive(false);
                break;
            case MediaPlayerEvent.EventType.Started:
                GlobalUI.SetActive(false);
                VideoLoaded.SetActive(false);
                PreparingVideo.SetActive(false);
                SetSubtitleVis();
                break;
            case MediaPlayerEvent.EventType.FinishedPlaying:
                GlobalUI.SetActive(true);
                break;
            case MediaPlayerEvent.EventType.FirstFrameReady:
                break;
        }
    }

    public void ToggleSubtitles()
    {
        subtitleON = !subtitleON;
        SetSubtitleVis();
    }

    /// <summary>
    /// Background and text follow the same flag, so they never show apart.
    /// </summary>
    private void SetSubtitleVis()
    {
        SubtitleBG.SetActive(subtitleON);
        SubtitleText.SetActive(subtitleON);
    }

    // Streaming Options
    public void ChangeStreamingOption(string option)
    {
        if (option == currentStreamingOption)
        {
            return; //player is already showing the rendition for your selection
        }
        // Saved before opening, so the next VideoPlayerInitialize starts with this format.
        PlayerPrefs.SetString("VideoPreferredStreamingOption", option);
        switch (option)
        {
            case "HLS":
                _mediaPlayer.OpenMedia(new MediaPath(HLS_Link, MediaPathType.AbsolutePathOrURL), autoPlay: false);
                break;
                
            case "MP4":
                _mediaPlayer.OpenMedia(new MediaPath(MP4_Link, MediaPathType.AbsolutePathOrURL), autoPlay: false);
                break;

            case "WebM":
                if (WebM_Link == "")
                {
                    return; //Just for safety sake if we don't include a WebM link we just want to stop here to avoid errors
                }
                _mediaPlayer.OpenMedia(new MediaPath(WebM_Link, MediaPathType.AbsolutePathOrURL), autoPlay: false);
                break;
        }
        currentStreamingOption = option;
        SetCheckMark(option);
        // Puts the overlay back into its preparing state until ReadyToPlay swaps PreparingVideo
        // for VideoLoaded.
        VideoLoaded.SetActive(false);
        PreparingVideo.SetActive(true);
        GlobalUI.SetActive(true);
    }

    /// <summary>
    /// Only the check matching the option is enabled; any other string hides all three.
    /// </summary>
    public void SetCheckMark(string option)
    {
        HLS_Check.enabled = (option == "HLS");
        MP4_Check.enabled = (option == "MP4");
        WebM_Check.enabled = (option == "WebM");
    }

    public void forceVideoPlayerPlay()
    {
        _mediaPlayer.Play();
    }

    /// <summary>
    /// Fits helperCanvas inside safeRect for a layout built at 1920x1080. Screens at least as wide
    /// as 16:9 shrink an axis only when safeRect is smaller than the canvas rect, and the smaller
    /// factor is used for both axes: a 1600x720 rect against a 1920x1080 canvas gives min(0.833,
    /// 0.667) = 0.667. Narrower screens scale by aspect ratio alone, so 4:3 gives 1.333 / 1.778 =
    /// 0.75.
    /// </summary>
    private void scaleVideoPlayerCanvas() //MatchWidthHeight Scaling
    {
        float screenX = safeRect.rect.width;
        float screenY = safeRect.rect.height;
        float phoneAspectRatio = screenX / screenY;
        float viewableAspectRation = 16f / 9f; // Player Designed on a 16x9 Screen APR using 1920x1080 resolution
        float shrinkScale;
        if (phoneAspectRatio >= viewableAspectRation)
        {
            shrinkScale = 1f;
            float shrinkScaleX = 1f;
            float shrinkScaleY = 1f;


            if (screenX < helperCanvas.GetComponent<RectTransform>().rect.width)
            {
                shrinkScaleX = screenX / 1920f;
            }
            if (screenY < helperCanvas.GetComponent<RectTransform>().rect.height)
            {
                shrinkScaleY = screenY / 1080f;
            }
            shrinkScale = Mathf.Min(shrinkScaleY, shrinkScaleX);
            helperCanvas.transform.localScale = new Vector3(shrinkScale, shrinkScale, 1);
        }
        else
        {
            shrinkScale = phoneAspectRatio / viewableAspectRation;
            helperCanvas.GetComponent<RectTransform>().localScale = new Vector3(shrinkScale, shrinkScale, 1);
        }
    }
}
