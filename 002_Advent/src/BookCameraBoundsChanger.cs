using Advent.Core.Books;
using System;
using UnityEngine;

/// <summary>
/// Picks camera world limits once at start from the screen aspect ratio; later resolution changes
/// are not picked up.
/// </summary>
public class BookCameraBoundsChanger : MonoBehaviour
{
    public Vector2 defaultWorldLimits;
    public Vector2 smallerWorldLimits;

    private BookCameraController cameraController;

    private void Start()
    {
        cameraController = GetComponent<BookCameraController>();
        if (cameraController == null)
        {
            // Fails loudly because the limits can only be applied to a BookCameraController on
            // this same object.
            throw new ArgumentException("No BookCameraController detected!");
        }

        var aspectRatio = (float)Screen.width / (float)Screen.height;

        // Manually choosing a magic number for the aspect ratio of a 10:6 iPad Pro (1920x1152)
        // and up so that ratio smaller than that will have smaller camera limits.
        var cutoff = 1.75f;

        // Example: 1920x1080 gives about 1.78 and keeps the default limits; 2048x1536 gives about
        // 1.33 and gets the smaller ones.
        if (aspectRatio < cutoff)
        {
            cameraController.worldLimits = smallerWorldLimits;
        }
        else
        {
            cameraController.worldLimits = defaultWorldLimits;
        }
    }
}
