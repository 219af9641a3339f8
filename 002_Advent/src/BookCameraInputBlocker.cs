/*
 * Freezes the book camera's panning and zooming while any registered menu object is active in the
 * hierarchy, and frees them otherwise. RefreshInputBlockers gathers the settings overlay, the
 * music player UI and the share overlay under fixed names. Update polls them every frame and sets
 * the two controller flags to match.
 */
using System.Collections.Generic;
using System.Linq;
using Advent.Core;
using Advent.Core.Books;
using UnityEngine;

[RequireComponent(typeof(BookCameraController))]
public class BookCameraInputBlocker : MonoBehaviour
{
    /// <summary>
    /// Keyed by menu name, so a later refresh replaces an entry instead of adding a second one.
    /// </summary>
    private readonly Dictionary<string, GameObject> _inputBlockers = new Dictionary<string, GameObject>();
    private BookCameraController _cameraController;
    [SerializeField] private BookShareManager _bookShareManager;

    private void Awake()
    {
        _cameraController = GetComponent<BookCameraController>();
    }

    private void Start()
    {
        RefreshInputBlockers();
    }

    private void Update()
    {
        // Each flag is written only when it differs from the wanted state, and after every Update
        // both equal whether a menu is open.
        if (!IsAnyMenuOpen())
        {
            if (_cameraController.disablePanning)
                _cameraController.disablePanning = false;

            if (_cameraController.disableZooming)
                _cameraController.disableZooming = false;
        }
        else
        {
            if (!_cameraController.disablePanning)
                _cameraController.disablePanning = true;

            if (!_cameraController.disableZooming)
                _cameraController.disableZooming = true;
        }
    }

    public void RefreshInputBlockers()
    {
        RegisterInputBlocker("Settings", SettingsManager.instance?.overlay);
        RegisterInputBlocker("Music", MusicPlayer.instance?.musicPlayerUI);
        // A missing manager or singleton yields null and is skipped, so calling this again later
        // can add menus that were absent at Start.
        RegisterInputBlocker("BookShare", _bookShareManager?.overlay.gameObject);
    }

    private void RegisterInputBlocker(string name, GameObject blocker)
    {
        if (string.IsNullOrEmpty(name) || blocker == null)
            return;

        _inputBlockers[name] = blocker;
    }

    private bool IsAnyMenuOpen()
    {
        // With nothing registered this is false, so input stays enabled.
        bool result = _inputBlockers.Any(blocker => blocker.Value.activeInHierarchy);
        return result;
    }
}
