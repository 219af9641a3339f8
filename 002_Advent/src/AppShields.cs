/*
 * Gates the app at start-up with a full-screen maintenance or update-required shield. Awake
 * disables the optional LoginManager; Start picks the settings from an Inspector override, the
 * Inspector values or a remote JSON request, then checks maintenance before version. Only
 * ContinueAppFlow re-enables login, so a shown shield keeps login paused. Missing references,
 * request failures and unparsable versions all fall through to continuing the app.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class AppShields : MonoBehaviour
{
    /// <summary>
    /// Every value other than UseRemoteSettings skips the network request.
    /// </summary>
    private enum InspectorOverride
    {
        UseRemoteSettings,
        ForceNoShield,
        ForceMaintenance,
        ForceUpdateRequired,
        UseInspectorSettings
    }

    private enum UpdateButtonPlatform
    {
        CurrentPlatform,
        Android,
        iOS
    }

    [Header("App Flow")]
    [Tooltip("Optional. When assigned, login is paused until the shield check completes without displaying a shield.")]
    [SerializeField] private LoginManager loginManager;

    [Header("Shield UI")]
    [SerializeField] private GameObject maintenanceShield;
    [SerializeField] private GameObject updateShield;
    [SerializeField] private Button updateButton;

    [Header("Update Links")]
    [SerializeField] private string androidUpdateUrl = "https://play.google.com/store/apps/details?id=com.alverio.advent.lakedistrict2026";
    [SerializeField] private string iosUpdateUrl = "https://apps.apple.com/us/app/advent-calendar/idYOUR_APP_STORE_ID";

    [Header("Inspector Testing")]
    [Tooltip("UseRemoteSettings is the production behaviour. All other values bypass the remote request.")]
    [SerializeField] private InspectorOverride inspectorOverride = InspectorOverride.UseRemoteSettings;
    [Tooltip("Used only when Inspector Override is set to Use Inspector Settings.")]
    [SerializeField] private AppShieldSettings inspectorSettings = new AppShieldSettings();
    [Tooltip("Allows each mobile update button to be tested in the Editor. Keep this on Current Platform for production. The button is hidden on desktop.")]
    [SerializeField] private UpdateButtonPlatform updateButtonPlatform = UpdateButtonPlatform.CurrentPlatform;
    
    
    [Header("Remote Debugging")]
    [Tooltip("The raw response body received by the most recent remote settings request.")]
    [SerializeField, TextArea(3, 12)] private string lastReceivedJson;
    [Tooltip("The most recent remote response successfully parsed as AppShieldSettings.")]
    [SerializeField] private AppShieldSettings lastParsedSettings;

    /// <summary>
    /// Stays null when the remote request or parse fails, which both checks treat as no shield.
    /// </summary>
    private AppShieldSettings settings;
    private CanvasGroup canvasGroup;

    public void OnGetUpdateButtonPressed()
    {
        string updateUrl = GetUpdateUrl();

        if (string.IsNullOrWhiteSpace(updateUrl))
        {
            Debug.LogError("[App Shields] No update URL is configured for this platform.", this);
            return;
        }

        Application.OpenURL(updateUrl);
    }

    private void Awake()
    {
        canvasGroup = GetComponent<CanvasGroup>();

        if (loginManager != null)
        {
            // Login stays off until ContinueAppFlow runs.
            loginManager.enabled = false;
        }
    }

    private void Start()
    {
        if (!ValidateReferences())
        {
            // Missing references let the app continue rather than leaving login disabled with no
            // shield to show.
            ContinueAppFlow();
            return;
        }

        updateButton.onClick.AddListener(OnGetUpdateButtonPressed);

        // Hides the shields before the coroutine starts, since the remote request spans at least
        // one frame.
        HideAllShields();
        StartCoroutine(ShieldLogicEntryPoint());
    }

    private void OnDestroy()
    {
        if (updateButton != null)
        {
            updateButton.onClick.RemoveListener(OnGetUpdateButtonPressed);
        }
    }

    private bool ValidateReferences()
    {
        if (canvasGroup == null || maintenanceShield == null || updateShield == null || updateButton == null)
        {
            Debug.LogError("[App Shields] CanvasGroup, Maintenance Shield, Update Shield, and Update Button must be assigned.", this);
            return false;
        }

        return true;
    }

    private IEnumerator ShieldLogicEntryPoint()
    {
        switch (inspectorOverride)
        {
            case InspectorOverride.ForceNoShield:
                ContinueAppFlow();
                yield break;

            case InspectorOverride.ForceMaintenance:
                ShowMaintenanceShield();
                yield break;

            case InspectorOverride.ForceUpdateRequired:
                ShowUpdateRequiredShield();
                yield break;

            case InspectorOverride.UseInspectorSettings:
                settings = inspectorSettings;
                break;

            case InspectorOverride.UseRemoteSettings:
                yield return GetShieldSettingsJson();
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        // Maintenance is checked first, so it wins when both conditions hold.
        if (CheckMaintenanceInProgress())
        {
            ShowMaintenanceShield();
            yield break;
        }

        if (CheckUpdateRequired())
        {
            ShowUpdateRequiredShield();
            yield break;
        }

        ContinueAppFlow();
    }

    private void HideAllShields()
    {
        maintenanceShield.SetActive(false);
        updateShield.SetActive(false);
        SetCanvasVisible(false);
    }

    private void ShowMaintenanceShield()
    {
        maintenanceShield.SetActive(true);
        updateShield.SetActive(false);
        SetCanvasVisible(true);
    }

    private void ShowUpdateRequiredShield()
    {
        updateShield.SetActive(true);
        maintenanceShield.SetActive(false);
        updateButton.gameObject.SetActive(ShouldShowUpdateButton());
        SetCanvasVisible(true);
    }

    private void SetCanvasVisible(bool visible)
    {
        // Turning off blocksRaycasts as well as alpha stops the invisible canvas from catching
        // taps meant for the login UI.
        canvasGroup.alpha = visible ? 1f : 0f;
        canvasGroup.interactable = visible;
        canvasGroup.blocksRaycasts = visible;
    }

    private void ContinueAppFlow()
    {
        if (canvasGroup != null)
        {
            SetCanvasVisible(false);
        }

        if (loginManager != null)
        {
            loginManager.enabled = true;
        }
    }

    private bool CheckMaintenanceInProgress()
    {
        return settings != null && settings.maintenanceInProgress;
    }

    private bool CheckUpdateRequired()
    {
        if (settings == null)
        {
            return false;
        }

        string minimumVersionText = GetPlatformSpecificMinimumVersion();

        // Version.TryParse needs two to four numeric parts, so a value like "1" or "1.0-beta"
        // fails and the app continues.
        if (!Version.TryParse(Application.version, out var currentVersion))
        {
            Debug.LogError($"[App Shields] Application version '{Application.version}' is not a valid version. Allowing the app to continue.", this);
            return false;
        }

        if (!Version.TryParse(minimumVersionText, out var minimumVersion))
        {
            Debug.LogError($"[App Shields] Minimum version '{minimumVersionText}' is not valid for this platform. Allowing the app to continue.", this);
            return false;
        }

        // Compares part by part, e.g. current 1.4.2 against minimum 1.5.0: the minor 4 is less
        // than 5, so an update is required.
        bool updateRequired = currentVersion.CompareTo(minimumVersion) < 0;

        Debug.Log($"[App Shields] Current version: {currentVersion}. Minimum version: {minimumVersion}. Update required: {updateRequired}.", this);

        return updateRequired;
    }

    private string GetPlatformSpecificMinimumVersion()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                return settings.minimumiOSVersionRequired;

            case RuntimePlatform.Android:
                return settings.minimumAndroidVersionRequired;

            // The Editor and every desktop player fall into this case.
            default:
                return settings.minimumDesktopVersionRequired;
        }
    }

    private string GetUpdateUrl()
    {
        // The Android and iOS choices let the Editor show and test either store button;
        // CurrentPlatform gives an empty URL off mobile, which hides the button.
        switch (updateButtonPlatform)
        {
            case UpdateButtonPlatform.Android:
                return androidUpdateUrl;

            case UpdateButtonPlatform.iOS:
                return iosUpdateUrl;

            case UpdateButtonPlatform.CurrentPlatform:
                switch (Application.platform)
                {
                    case RuntimePlatform.IPhonePlayer:
                        return iosUpdateUrl;

                    case RuntimePlatform.Android:
                        return androidUpdateUrl;

                    default:
                        return string.Empty;
                }

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private bool ShouldShowUpdateButton()
    {
        return !string.IsNullOrWhiteSpace(GetUpdateUrl());
    }

    private IEnumerator GetShieldSettingsJson()
    {
        using (var request = UnityWebRequest.Get(LoginConfig.AppShieldSettingsURL))
        {
            yield return request.SendWebRequest();

            // The raw body is kept for the Inspector even when the request fails.
            lastReceivedJson = request.downloadHandler?.text ?? string.Empty;
            lastParsedSettings = null;
            // Cleared before the result is checked so values from an earlier run cannot outlive a
            // failed one.
            settings = null;

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"[App Shields] Failed to get app shield settings: {request.error}", this);
                yield break;
            }

            try
            {
                // Malformed JSON throws and is caught below; keys missing from the JSON do not
                // throw.
                lastParsedSettings = JsonUtility.FromJson<AppShieldSettings>(lastReceivedJson);
                settings = lastParsedSettings;
            }
            catch (Exception exception)
            {
                Debug.LogError($"[App Shields] Failed to parse app shield settings: {exception.Message}", this);
                settings = null;
                yield break;
            }

            // Catches a parse that returns null without throwing.
            if (settings == null)
            {
                Debug.LogError("[App Shields] The app shield response did not contain valid settings.", this);
                yield break;
            }

            Debug.Log("[App Shields] Successfully retrieved settings.", this);
        }
    }
}
