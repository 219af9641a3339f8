/*
 * Shows a captured or Addressable-loaded image on a share screen, then saves it as a PNG or hands
 * it to the native share sheet. Open and OpenAddressable both copy the source into imageToShare
 * through DuplicateTexture and then call SetupShareScreen. SetupShareScreen picks the mobile or
 * desktop panel and turns on overlay, which BookCameraInputBlocker watches to freeze the book
 * camera. DownloadImage and ShareImage ask GetOutputFilePath for a target and write with
 * SaveImageToDisk, then either close or share. Close hides the panels, destroys the copy and
 * releases any Addressable handle that is still valid.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using System.Globalization;
using Advent.Core;
using System.Text.RegularExpressions;
using SFB;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


public class BookShareManager : MonoBehaviour
{
    public GameObject desktopUI;
    public GameObject mobileUI;
    public GameObject overlay;
    public RawImage desktopImagePreview;
    public RawImage mobileImagePreview;
    public Button desktopShareButton;
    public Button mobileShareButton;

    [HideInInspector] public Texture2D imageToShare;
    /// <summary>
    /// Kept after a successful load so Close can release it; a failed load releases it at once.
    /// </summary>
    public AsyncOperationHandle<Texture2D> texHandle;

    private bool cachedCameraControllerPanningState;
    private bool cachedCameraControllerZoomingState;

    public void Open(Texture2D image)
    {
        imageToShare = DuplicateTexture(image); //Texture2D is a reference type, so we need to make a copy to be safe
        imageToShare.name = image.name; //Texture2D reference type doesn't copy over the name, so we need to do it ourselves
        SetupShareScreen();
    }
    
    public void OpenAddressable(String shareTextureAddress)
    {
        StartCoroutine(LoadShareImage(shareTextureAddress));
        
    }

    public IEnumerator LoadShareImage(String shareTextureRef)
    {
        texHandle = Addressables.LoadAssetAsync<Texture2D>(shareTextureRef);
        // Yielding the handle suspends the coroutine until loading ends; the IsDone check skips
        // the wait when the load has already completed.
        if(!texHandle.IsDone)
            yield return texHandle;

        if(texHandle.Status == AsyncOperationStatus.Succeeded)
        {
            // The copy gives the share screen its own texture, which Close can Destroy without
            // touching the loaded asset.
            imageToShare = DuplicateTexture(texHandle.Result); //duplicate addressable texture
            imageToShare.name = texHandle.Result.name; //setup name
            SetupShareScreen();
        }
        else
        {
            Addressables.Release(texHandle);
        }
    }

    void SetupShareScreen()
    {
        //Toggle UI
        if (SystemInfo.deviceType == DeviceType.Handheld)
        {
            // Only handheld devices get the mobile panel; every other device type gets the desktop
            // panel.
            mobileImagePreview.texture = imageToShare;

            desktopUI.SetActive(false);
            mobileUI.SetActive(true);
            overlay.SetActive(true);
        }
        else
        {
            desktopImagePreview.texture = imageToShare;

            desktopUI.SetActive(true);
            mobileUI.SetActive(false);
            overlay.SetActive(true);
        }
    }

    public void Close()
    {
        desktopUI.SetActive(false);
        mobileUI.SetActive(false);
        overlay.SetActive(false);
        // Previews are cleared before the copy is destroyed, so neither RawImage keeps pointing at
        // it.
        desktopImagePreview.texture = mobileImagePreview.texture = null;

        if (imageToShare != null)
            Destroy(imageToShare);

        imageToShare = null;

        // Releases the handle held since a successful LoadShareImage; IsValid skips the call when
        // no load has left one.
        if (texHandle.IsValid())
            Addressables.Release(texHandle);
    }

    public void DownloadImage()
    {
        // The callback may run later, because on desktop the path comes from an async save dialog.
        // An empty path writes nothing. A failed write keeps the screen open; a successful one
        // closes it.
        GetOutputFilePath(imageToShare.name, delegate (string path)
        {
            // Assume the user cancelled the save
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogWarning("Screenshot cancelled.");
                return;
            }

            if (!SaveImageToDisk(imageToShare, path))
                return;

            Close();
        });
    }

    public void ShareImage()
    {
        GetOutputFilePath(imageToShare.name, delegate (string path)
        {
            // Assume the user cancelled the save
            if (string.IsNullOrEmpty(path))
            {
                Debug.LogWarning("Screenshot cancelled.");
                return;
            }

            if (!SaveImageToDisk(imageToShare, path))
                return;

            // Unlike DownloadImage, the screen stays open after the saved file goes to the share
            // sheet.
            ShareRecipe(path);
        });
    }

    /// <summary>
    /// The path comes back through the callback because the save-panel branches answer
    /// asynchronously. Example: on Android with fileName "Card", the callback at once gets
    /// temporaryCachePath/Card.png.
    /// </summary>
    public static void GetOutputFilePath(string fileName, System.Action<string> path)
    {

        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) // For some reason the OSFamily doesn't work on iPad / Mobile.
        {
            var file = Path.Combine(Application.temporaryCachePath, fileName + '.' + "png");
            path?.Invoke(file);
        }
        else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX)
        {
            // Takes the first number-dot-number in the OS string. For a string holding 11.6 the
            // version is 11.6, which is below 12, so the file goes to the Desktop as
            // fileName_<unix seconds>.png, and the timestamp keeps repeated saves apart.
            var version = float.Parse(Regex.Match(SystemInfo.operatingSystem, @"\d+\.\d+").Value, CultureInfo.InvariantCulture);

            // Older macOS versions don't support the StandAloneFileBrowser, so we have to save to the desktop instead.
            if (version < 12)
            {
                var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + '/';
                var file = folderPath + fileName + '_' + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + '.' + "png";
                path?.Invoke(file);
            }
            else
            {
                // The dialog opens in the Pictures folder with fileName suggested and png as the
                // extension, and hands the chosen path to the callback.
                StandaloneFileBrowser.SaveFilePanelAsync("Save Image", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), fileName, "png", path);
            }
        }
        else
        {
            StandaloneFileBrowser.SaveFilePanelAsync("Save Image", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), fileName, "png", path);
        }
    }

    private bool SaveImageToDisk(Texture2D ss, string filePath)
    {
        byte[] imgData = ss.EncodeToPNG();
        if (imgData == null)
        {
            Debug.LogError($"[Book Share] Could not encode '{ss.name}' ({ss.format}) to PNG. The texture must be uncompressed and readable.");
            // A false result makes both callers stop before closing or sharing.
            return false;
        }

        File.WriteAllBytes(filePath, imgData);
        return true;
    }

    private Texture2D DuplicateTexture(Texture2D source)
    {
        // Draws the source into a temporary half-float linear render target and reads those pixels
        // back into a new Texture2D. This works even when the source is not CPU-readable, and the
        // new texture is readable for EncodeToPNG.
        RenderTexture tmp = RenderTexture.GetTemporary(
                    source.width,
                    source.height,
                    0,
                    RenderTextureFormat.ARGBHalf,
                    RenderTextureReadWrite.Linear);

        Graphics.Blit(source, tmp);
        // ReadPixels reads from RenderTexture.active, so the previous target is saved here and
        // restored afterwards.
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = tmp;
        Texture2D myTexture2D = new Texture2D(source.width, source.height);
        myTexture2D.ReadPixels(new Rect(0, 0, source.width, source.height), 0, 0);
        myTexture2D.Apply();
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(tmp);

        return myTexture2D;
    }

    private void ShareRecipe(String filePath)
    {
        new NativeShare()
            .AddFile(filePath)
            .SetSubject("A recipe for you!")
            .SetText("I've sent you a recipe from the Galvonia Welsatec Lake District Advent Calendar.")
            .Share();
    }
}
