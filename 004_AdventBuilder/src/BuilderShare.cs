/*
 * Produces a shareable image of the saved design. A coroutine clears a separate ShareBuilder,
 * points it at builderInfo's JSON file, rebuilds it and optionally masks its sprites. After
 * waiting for the end of the frame, it renders a dedicated camera into an off-screen texture and
 * shows it as a preview. Desktop saves the image through a file path chosen per platform; mobile
 * saves to a temp path and then opens the native share sheet. savedOutputImage is shared by
 * capture, save and close, and CloseShareCanvas destroys it. Every ClearDesign call here passes
 * false, so the share builder never overwrites its file.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using Advent.Core;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using SFB;

namespace Advent.Builder
{
    public class BuilderShare : MonoBehaviour
    {
        public static string BUILDER_SHARED_EVENT = "BuilderShared";

        [SerializeField] protected Camera cam;
        [HideInInspector] protected RenderTexture rTex;
        // Using width and height for a square aspect ratio.
        public float width = 1080;
        public float height = 1080;

        public RawImage previewImage;
        protected Texture2D savedOutputImage;

        public GameObject ShareCanvas;
        public BuilderManager ShareBuilder;
        public GameObject DesktopSaveButton;
        public GameObject MobileSaveButton;

        public BuilderInteractionManager InteractionManager;

        public SpriteMask captureMask;

        /// <summary>
        /// Empties the share builder, apart from the default toggles, without writing its file.
        /// </summary>
        void Start()
        {
            ShareBuilder.ClearDesign(false);
        }

        #region INTERFACE

        public virtual void OpenShareCanvas()
        {
            StartCoroutine(OpenShareCanvasDelayed());
        }
        public IEnumerator OpenShareCanvasDelayed()
        {
            // Other device types leave both save buttons in whatever state they were in.
            if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Desktop)
            {
                DesktopSaveButton.SetActive(true);
                MobileSaveButton.SetActive(false);
            }
            else if (UnityEngine.Device.SystemInfo.deviceType == DeviceType.Handheld)
            {
                MobileSaveButton.SetActive(true);
                DesktopSaveButton.SetActive(false);
            }
            ShareBuilder.ClearDesign(false);
            // The share builder reads the same file that builderInfo resolves for editing before
            // it rebuilds.
            ShareBuilder.ChangeJSONFilename(ShareBuilder.builderInfo.GetJSONFileName());
            ShareBuilder.BuildFromFile();

            if (captureMask != null)
            {
                EnableMaskingOnShareBuilder();
            }

            cam.gameObject.SetActive(true);

            // Destroy is deferred until after the current update, so waiting for the end of frame
            // lets the cleared objects disappear and the rebuilt ones render before capture.
            yield return new WaitForEndOfFrame();
            PreviewImage();
            ShareCanvas.SetActive(true);
            // The camera is turned off again because capture uses an explicit Render call rather
            // than normal camera rendering.
            cam.gameObject.SetActive(false);
        }

        public virtual void EnableMaskingOnShareBuilder()
        {
            foreach (SpriteRenderer sr in ShareBuilder.PlaceablesParent.GetComponentsInChildren<SpriteRenderer>())
            {
                // VisibleInsideMask limits placeable and toggle sprites to areas covered by a
                // sprite mask such as captureMask.
                sr.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            }
            foreach (SpriteRenderer sr in ShareBuilder.TogglesParent.GetComponentsInChildren<SpriteRenderer>())
            {
                sr.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            }
        }

        public virtual void DesktopSaveImage()
        {
            GetOutputFilePath(ShareBuilder.builderInfo.saveImageName, (path) => {
                // An empty path means the save panel was cancelled, so no event is sent and
                // nothing is written.
                if(string.IsNullOrEmpty(path))
                {
                    Debug.LogWarning("Screenshot cancelled.");
                    return;
                }
                EventManager.instance.DispatchEvent(BUILDER_SHARED_EVENT, null);
                SaveImageToDisk(savedOutputImage, path);
            });
        }

        public virtual void MobileSaveImage()
        {
            GetOutputFilePath(ShareBuilder.builderInfo.saveImageName, (path) => {
                if(string.IsNullOrEmpty(path))
                {
                    Debug.LogWarning("Screenshot cancelled.");
                    return;
                }
                EventManager.instance.DispatchEvent(BUILDER_SHARED_EVENT, null);
                SaveImageToDisk(savedOutputImage, path);
                // On mobile platforms the path points into the temporary cache, and that saved
                // file is what gets shared.
                ShareImage(path);
            });
        }

        public virtual void PreviewImage()
        {
            //Set the RenderTexture to the raw image component.
            savedOutputImage = GenerateOutputTexture();

            //Set Canvas Size
            float aspectRatio = (float)savedOutputImage.width / savedOutputImage.height;
            // Width follows the preview's current height. A 1080x1080 capture in a rect 300 high
            // becomes 300x300.
            Vector2 rectSize = previewImage.rectTransform.sizeDelta;

            // Resize the raw image while maintaining it's aspect ratio
            previewImage.rectTransform.sizeDelta = new Vector2(rectSize.y * aspectRatio, rectSize.y);

            previewImage.texture = savedOutputImage;
        }

        public virtual void CloseShareCanvas()
        {
            ShareBuilder.ClearDesign(false);
            ShareCanvas.SetActive(false);

            if (InteractionManager != null)
            {
                InteractionManager.EnableClickSafety();
            }

            // A Texture2D holds native memory that is freed only by Destroy, so each capture's
            // texture is released here.
            Destroy(savedOutputImage);
        }

        #endregion

        public virtual void SaveImageToDisk(Texture2D ss, string filePath)
        {
            // The PNG bytes replace any existing file at that path.
            File.WriteAllBytes(filePath, ss.EncodeToPNG());
        }

        public virtual void ShareImage(string filePath)
        {
            new NativeShare().AddFile(filePath)
                .SetSubject(ShareBuilder.builderInfo.nativeShareSubject)
                .SetText(ShareBuilder.builderInfo.nativeShareText)
                .Share();
        }

        /// <summary>
        /// Android and iPhone get a temp cache path straight away. On macOS, the first
        /// "digits.digits" in the OS string is parsed: "Mac OS X 11.6.2" gives 11.6, which is below
        /// 12 and so writes directly to the Desktop with a Unix-seconds suffix. Version 12 and
        /// above, and every other platform, use the async save panel, which hands its result to the
        /// callback.
        /// </summary>
        public static void GetOutputFilePath(string fileName, Action<string> path)
        {
            // If Read Only
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                string p = Path.Combine(Application.temporaryCachePath, fileName + ".png");
                path?.Invoke(p);
                return;
            }
            
            if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX)
            {
                var version = float.Parse(Regex.Match(SystemInfo.operatingSystem, @"\d+\.\d+").Value, CultureInfo.InvariantCulture);
                if (version < 12f)
                {
                    string p = String.Format("{0}/{1}_{2}.png", Environment.GetFolderPath(Environment.SpecialFolder.Desktop), fileName, System.DateTimeOffset.UtcNow.ToUnixTimeSeconds());
                    path?.Invoke(p);
                }
                else
                {
                    StandaloneFileBrowser.SaveFilePanelAsync("Save Image", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), fileName, "png", path);
                }
                return;
            }

            StandaloneFileBrowser.SaveFilePanelAsync("Save Image", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), fileName, "png", path);
        }

        /// <summary>
        /// Create a share image for the original image with automatic Aspect Ratio Calcs
        /// </summary>
        /// <returns></returns>
        public virtual Texture2D GenerateOutputTexture()
        {
            //Create the Render Texture with x and y and 16 bits of Depth.
            int xres = (int)Mathf.Max(width, 1.0f);
            // Both sizes are clamped to at least one pixel and truncated to whole pixels before
            // the render texture is created.
            int yres = (int)Mathf.Max(height, 1.0f);
            rTex = new RenderTexture(xres, yres, 16);

            //Set RenderTexture as Active so the Camera renders to it.
            RenderTexture initialActiveTexture = RenderTexture.active;
            // ReadPixels copies from the active render texture, so rTex must be active during
            // capture. The previous active texture is restored afterwards.
            RenderTexture.active = rTex;

            //We set the targetTexture variable of our camera to render to our RenderTexture,
            //then restore the camera's original aspect and target afterwards.

            float initialAspectRatio = cam.aspect;
            RenderTexture initialRenderTexture = cam.targetTexture;
            // The camera aspect is set to width / height so the capture isn't stretched. Both the
            // aspect and the target are restored right after the render.
            cam.aspect = width / height;
            cam.targetTexture = rTex;
            cam.Render();
            cam.aspect = initialAspectRatio;
            cam.targetTexture = initialRenderTexture;

            // Apply uploads the pixels just read, so the texture is ready to display in the
            // preview.
            Texture2D image = new Texture2D(rTex.width, rTex.height, TextureFormat.ARGB32, false);
            image.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
            image.Apply();

            RenderTexture.active = initialActiveTexture;
            // A new render texture is made for each capture, so this one is released and destroyed
            // once its pixels are copied.
            rTex.Release();
            Destroy(rTex);

            return image;
        }
    }
}
