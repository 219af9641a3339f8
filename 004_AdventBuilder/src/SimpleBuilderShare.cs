/*
 * Renders the builder's camera into an offscreen texture, shows it as a preview, and exports it as
 * a PNG. Opening the share canvas sets up the save buttons for the device and waits for the end of
 * the frame. It then reloads the saved tapestry, renders with the camera briefly switched on, and
 * shows the canvas. The rendered texture is shared by the preview, the save methods and
 * CloseShareCanvas, which destroys it. The output path is chosen per platform, either directly or
 * through an async file dialog, and is handed to a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using Advent.Core;
using System.Text.RegularExpressions;
using Debug = UnityEngine.Debug;

namespace Advent.Builder
{
    public class SimpleBuilderShare : MonoBehaviour
    {

        /// <summary>
        /// Sets the output pixel size and the camera aspect for the render; the texture size is
        /// clamped to at least 1, but the aspect uses the raw values.
        /// </summary>
        public float width = 1080f;
        public float height = 1080f;

        public Camera cam;
        /// <summary>
        /// Recreated on each GenerateOutputTexture call, after the previous one is released and
        /// destroyed.
        /// </summary>
        [HideInInspector] public RenderTexture rTex;
        public RawImage previewImage;
        private Texture2D savedOutputImage;

        public GameObject ShareCanvas;
        public SimpleBuilder simpleBuilder;

        public GameObject DesktopSaveButton;
        public GameObject MobileSaveButton;
        public BuilderInteractionManager InteractionManager;
        public SpriteMask captureMask;

        void Start()
        {

        }

        public void OpenShareCanvas()
        {
            StartCoroutine(OpenShareCanvasDelayed());
        }

        /// <summary>
        /// On device types that are neither desktop nor handheld, both buttons keep whatever state
        /// they already had.
        /// </summary>
        public IEnumerator OpenShareCanvasDelayed()
        {
            //Toggle button
            if (SystemInfo.deviceType == DeviceType.Desktop)
            {
                DesktopSaveButton.SetActive(true);
                MobileSaveButton.SetActive(false);
            }
            else if (SystemInfo.deviceType == DeviceType.Handheld)
            {
                MobileSaveButton.SetActive(true);
                DesktopSaveButton.SetActive(false);
            }

            yield return new WaitForEndOfFrame();

            // Reloads the last saved indices so the picture shows the stored tapestry.
            simpleBuilder.LoadTapestry();
            if (captureMask != null)
            {
                EnableMaskingOntapestryBuilder();
            }

            // The camera stays inactive outside this render window.
            cam.gameObject.SetActive(true);
            PreviewImage();
            ShareCanvas.SetActive(true);
            cam.gameObject.SetActive(false);
            
        }

        public void EnableMaskingOntapestryBuilder()
        {
        }

        public void DesktopSaveImage()
        {
            GetOutputFilePath("Tapestry", (path) =>
            {
                // A null or empty path ends the save with only a warning, and nothing is written.
                if (string.IsNullOrEmpty(path))
                {
                    Debug.LogWarning("Screenshot cancelled.");
                    return;
                }
                SaveImageToDisk(savedOutputImage, path);
            });
        }

        public void MobileSaveImage()
        {
            // On mobile the path is a fixed name in the temporary cache, so each save overwrites
            // the previous file before it is shared.
            GetOutputFilePath("Tapestry", (path) =>
            {
                if (string.IsNullOrEmpty(path))
                {
                    Debug.LogWarning("Screenshot cancelled.");
                    return;
                }
                SaveImageToDisk(savedOutputImage, path);
                ShareImage(path);
            });
        }

        public void PreviewImage()
        {
            savedOutputImage = GenerateOutputTexture();
            // Keeps the preview height and scales the width to match: a 1080x1080 image gives
            // aspect 1, and a 1920x1080 image at height 300 gives width about 533.
            float savedImageAspect = (float)savedOutputImage.width / (float)savedOutputImage.height;
            Vector2 currentDimenstions = previewImage.rectTransform.sizeDelta;
            previewImage.rectTransform.sizeDelta = new Vector2(currentDimenstions.y * savedImageAspect, currentDimenstions.y);
            
            previewImage.texture = savedOutputImage;
        }

        public void CloseShareCanvas()
        {
            ShareCanvas.SetActive(false);
            if (InteractionManager != null)
            {
                InteractionManager.EnableClickSafety();
            }
            // Frees the rendered texture; a new one is made the next time the canvas opens.
            Destroy(savedOutputImage);
            return;
        }

        public void SaveImageToDisk(Texture2D ss, string filePath)
        {
            System.IO.File.WriteAllBytes(filePath, ss.EncodeToPNG());
        }

        public void ShareImage(string filePath)
        {
            new NativeShare()
                .AddFile(filePath, null)
                .SetSubject("Jacquie Lawson Edwardian Advent Calendar").SetText("I decorated this tapestry in the Jacquie Lawson Edwardian Advent Calendar")
                .Share();
        }

        /// <summary>
        /// The callback receives the chosen path, either right away or when the file browser's save
        /// panel completes.
        /// </summary>
        public static void GetOutputFilePath(string fileName, Action<string> path)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                string picturePath = Path.Combine(Application.temporaryCachePath, fileName + ".png");

                if(path != null)
                {
                    path(picturePath);
                }
            }
            else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX)
            {
                // Takes the first "major.minor" number in the OS string, e.g. "Mac OS X 11.6.1"
                // gives 11.6, which is below 12, so the file goes to the desktop. The invariant
                // culture makes the dot parse as a decimal point in every locale.
                var match = Regex.Match(SystemInfo.operatingSystem, @"\d+\.\d+");
                var version = float.Parse(match.Value, CultureInfo.InvariantCulture);
                if (version < 12)
                {
                    // The Unix-seconds suffix gives each save a separate file name.
                    string picturePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) + "/" + fileName
                        + "_" + System.DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString() +  ".png";

                    if(path != null)
                    {
                        path(picturePath);
                    }
                }
                else
                {
                    SFB.StandaloneFileBrowser.SaveFilePanelAsync("Save Image", System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), fileName, "png", path );
                }
            }
            else
            {
                
                SFB.StandaloneFileBrowser.SaveFilePanelAsync("Save Image", System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), fileName, "png", path );
            }
        }

        public Texture2D GenerateOutputTexture()
        {
            int rWidth = (int)Mathf.Max(width, 1);
            int rHeight = (int)Mathf.Max(height, 1);

            if (rTex != null)
            {
                rTex.Release();
                Destroy(rTex);
            }

            rTex = new RenderTexture(rWidth, rHeight, 16);

            // ReadPixels reads from the active render texture, so it is pointed at rTex here and
            // restored afterwards.
            RenderTexture savedActiveTexture = RenderTexture.active;
            RenderTexture.active = rTex;

            // The camera's aspect and target are saved and restored after rendering, so its normal
            // view is left unchanged.
            float savedCameraAspect = cam.aspect;
            RenderTexture savedTargetTexture = cam.targetTexture;

            cam.aspect = width / height;
            cam.targetTexture = rTex;
            cam.Render();

            cam.aspect = savedCameraAspect;
            cam.targetTexture = savedTargetTexture;

            // RGB24 drops alpha and there are no mipmaps; Apply uploads the pixels that were read.
            Texture2D ss = new Texture2D(rTex.width, rTex.height, TextureFormat.RGB24, false);
            ss.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
            ss.Apply();
            RenderTexture.active = savedActiveTexture;

            return ss;
        }
    }
}
