/*
 * Sets up the video scene from one entry of VideoSceneData. A static index, set by
 * PrepareVideoScene before the scene loads, selects which row of the parallel lists is copied into
 * the AVPro helper: links, click-to-start layout, colors and background. It then starts the player
 * and wires the return button to the listed scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Advent.Core;

public class VideoScene : MonoBehaviour
{
    /// <summary>
    /// -1 means no selection is pending, and Awake then uses entry 0.
    /// </summary>
    static int videoSceneSelection = -1;
    public Button returnButton;
    public AVProHelperCanvas aVProHelperCanvas;
    public VideoSceneData sceneData;

    void Awake()
    {
        ConsumeVideoSceneData();
    }

    private void ConsumeVideoSceneData()
    {
        AssignVideoData(videoSceneSelection >= 0 ? videoSceneSelection : 0);
        // Resetting means a later load without PrepareVideoScene shows entry 0 rather than the
        // previous choice.
        videoSceneSelection = -1; //Assert Consumption of Data
    }

    private void AssignVideoData(int progress)
    {
        aVProHelperCanvas.HLS_Link = sceneData.HLSLinks[progress];
        aVProHelperCanvas.MP4_Link = sceneData.MP4Links[progress];
        aVProHelperCanvas.WebM_Link = sceneData.WebMLinks[progress];
        aVProHelperCanvas.SRT_SubPath = sceneData.SRTLinks[progress];
        aVProHelperCanvas.ClickToStartPosGroup.anchoredPosition = sceneData.ClickToStartPos[progress];
        // The three-line check wins when both flags are set; Replace turns every space into a line
        // break, so "Click to start" becomes three lines.
        if (sceneData.ClickToStartOnThreeLines[progress])
        {
            aVProHelperCanvas.ClickToStartPosGroup.sizeDelta = new Vector2(260f, 250f);
            aVProHelperCanvas.ClickToStartText.text = aVProHelperCanvas.ClickToStartText.text.Replace(' ', '\n');
        }
        else if (sceneData.ClickToStartOnTwoLines[progress])
        {
            aVProHelperCanvas.ClickToStartPosGroup.sizeDelta = new Vector2(260f, 180f);
            // Only the first space becomes a line break, so "Click to start" becomes "Click" over
            // "to start"; the text needs a space here.
            int indexOfSpace = aVProHelperCanvas.ClickToStartText.text.IndexOf(' ');
            aVProHelperCanvas.ClickToStartText.text = aVProHelperCanvas.ClickToStartText.text.Substring(0, indexOfSpace) + "\n" + aVProHelperCanvas.ClickToStartText.text.Substring(indexOfSpace + 1, aVProHelperCanvas.ClickToStartText.text.Length - (indexOfSpace + 1));
        }
        aVProHelperCanvas.ClickToStartText.color = sceneData.ClickToStartColor[progress];
        aVProHelperCanvas.ClickToStartGlow.SetActive(sceneData.ClickToStartGlowBG[progress]);
        aVProHelperCanvas.ClickToStartGlowImage.color = sceneData.ClickToStartGlowTint[progress];
        Vector2 dimensions = sceneData.ClickToStartGlowSize[progress];
        // A zero size keeps the glow image's existing size.
        if (dimensions != Vector2.zero)
        {
            aVProHelperCanvas.ClickToStartGlowImage.rectTransform.sizeDelta = dimensions;

        }

        //configuration of the camera bg color and bg image scaling
        aVProHelperCanvas.mainCamera.backgroundColor = sceneData.BackgroundColor[progress];

        // Called only after every link is assigned, because initialization opens the media right
        // away.
        aVProHelperCanvas.VideoPlayerInitialize();
        SelectReturnScene(sceneData.ReturnScenes[progress]);
    }

    /// <summary>
    /// "Homebase" returns to the homebase scene; any other key, including null, goes to the main
    /// scene.
    /// </summary>
    private void SelectReturnScene(string key)
    {
        returnButton.onClick.RemoveAllListeners(); // Just Preventative. Your never sure who set the delegate on this button

        // Supports the New Cottage Reveal Scene. Should be filling gaps for what we have today
        if(key == "Homebase")
        {
            returnButton.onClick.AddListener(delegate () { SceneNavigator.GoToHomebase();});
        }
        else //Defaults to the main scene
        {
            returnButton.onClick.AddListener(delegate () { SceneNavigator.GoToMainScene(); });
        }
    }

    public static void PrepareVideoScene(int selection)
    {
        videoSceneSelection = selection;
    }
}
