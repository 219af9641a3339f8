/*
 * Chooses a per-device camera offset and board scale for the solitaire board. On Awake the chosen
 * offset is written into the SolitaireComponent on the same object, and GetBoardScale makes the
 * same device test for the scale.
 */
using UnityEngine;

public class AdjustSolitaireBoardPerPlatform : MonoBehaviour
{
    [Header("Camera Offset")] 
    public Vector3 desktopCameraOffset = new Vector3(0, 0.5f, 0);
    public Vector3 mobileCameraOffset = new Vector3(0, 0.5f, 0);
    public Vector3 tabletCameraOffset = new Vector3(0, 0.5f, 0);
    
    [Header("Board Scale")]
    public float desktopBoardScale = 1f;
    public float mobileBoardScale = 1f;
    public float tabletBoardScale = 1f;

    private void Awake()
    {
        var component = GetComponent<SolitaireComponent>();

        if (component != null)
        {
            component.cameraOffset = GetCameraOffset();
        }
    }

    /// <summary>
    /// Editor Reset seeds all three offsets from the component's current cameraOffset, so the
    /// inspector starts from the existing value.
    /// </summary>
    private void Reset()
    {
        var component = GetComponent<SolitaireComponent>();
        if (component == null)
            return;
        
        desktopCameraOffset = component.cameraOffset;
        mobileCameraOffset = component.cameraOffset;
        tabletCameraOffset = component.cameraOffset;
    }
    
    private Vector3 GetCameraOffset()
    {
        // Nested choice: a non-mobile device gets the desktop value. On a mobile device,
        // isMobile(7) picks the mobile value and otherwise the tablet value.
        return Advent.Core.DeviceUtils.isMobileDevice() ?
            Advent.Core.DeviceUtils.isMobile(7) ? 
                mobileCameraOffset : tabletCameraOffset : desktopCameraOffset;
    }

    public float GetBoardScale()
    {
        return Advent.Core.DeviceUtils.isMobileDevice() ?
            Advent.Core.DeviceUtils.isMobile(7) ? 
                mobileBoardScale : tabletBoardScale : desktopBoardScale;
    }
}
