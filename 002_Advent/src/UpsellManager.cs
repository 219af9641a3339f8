/*
 * Drives the upsell screen. It shows the logged-in or anonymous button set depending on whether an
 * OAuth token exists, and it closes the screen when a purchase succeeds or a restore finds the
 * Advent product. It also sends gift activation codes to the account service. A successful
 * activation leads to a fetch of the user's gift activations, and the check-again button runs the
 * same fetch with checkingAgain set. That fetch either unlocks the full calendar or resets the
 * button for another try. Service errors become messages on the ActivatePage of the activate
 * modal.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using Advent.IAP;
using Newtonsoft.Json;
using UnityEngine.UI;
using Advent.Core;
using Advent.API;
using Advent.API.Models;

public class UpsellManager : MonoBehaviour, IActivatable
{
    public Button CheckAgainMobileButton;
    public TMPro.TMP_Text CheckAgainMobileButtonText;
    public GameObject MobileCheckAgainFailure;
    public GameObject LoggedInButtons;
    public GameObject AnonButtons;



    [Header("Activate Modal")]
    [SerializeField]
    private GameObject activateModal;

    private void Start()
    {
        // A non-empty OAuth token counts as logged in; each button group is null-checked because
        // either may be unassigned.
        if (!string.IsNullOrEmpty(AGIApiManager.Instance.GetOAuthToken()))
        {
            if (LoggedInButtons)
            {
                LoggedInButtons.SetActive(true);
            }
            if (AnonButtons)
            {
                AnonButtons.SetActive(false);
            }
        }
        else
        {
            if (AnonButtons)
            {
                AnonButtons.SetActive(true);
            }
            if (LoggedInButtons)
            {
                LoggedInButtons.SetActive(false);
            }
        }

        IAP.Instance.iapStore.restoreTransactionsFinishedEvent += OnRestorePurchasesFinished;
        IAP.Instance.iapStore.purchaseSucceededEvent += IAPSuccess;

        // The activate modal starts hidden; ShowActivateModal and ShowUpsellModal swap it with
        // this object.
        activateModal.SetActive(false);
    }

    private void OnDestroy()
    {
        IAP.Instance.iapStore.restoreTransactionsFinishedEvent -= OnRestorePurchasesFinished;
        IAP.Instance.iapStore.purchaseSucceededEvent -= IAPSuccess;
    }

    public async void ActivateAsync(string code)
    {
        // On success, activations are refetched with checkingAgain false, so that fetch alone
        // causes no unlock or button change. On failure, the error type goes to JanusErrorHandler
        // for a message.
        Result<GiftActivationResponse> res = await AGIApiManager.Instance.UserService.ActivateGift(code);
        if (res.IsSuccess)
        {
            CheckOwnedDigitalGifts();
        }
        else
        {
            JanusErrorHandler(res.ErrorType, res.ErrorMessage);
        }
    }

    public async void CheckOwnedDigitalGifts(bool checkingAgain = false)
    {
        // Any failed fetch is shown as an internet problem, whatever the actual error was.
        Result<GetGiftActivationsResponse> res = await AGIApiManager.Instance.UserService.GetGiftActivations();

        if (res.IsSuccess)
        {
            OwnedDGCheck(res.Data, checkingAgain);
        }
        else
        {
            DisplayInternetError();
        }
    }
    private void OwnedDGCheck(GetGiftActivationsResponse giftJson, bool checkingAgain)
    {
        bool redeemed = false;
        bool created = false;
        // A gift counts as created when its item id is an acceptable product code, and as redeemed
        // when such a gift also has an acceptable status; the loop stops at the first redeemed
        // gift. For example, gifts [other code, accepted code with a non-redeem status] give
        // created true and redeemed false.
        for (int i = 0; i < giftJson.owned_digital_gifts.Count; i++)
        {
            if (LoginConfig.AcceptableProductCodes.Contains(giftJson.owned_digital_gifts[i].item_id))
            {
                created = true;
                if (LoginConfig.AcceptableRedeemWords.Contains(giftJson.owned_digital_gifts[i].status))
                {
                    redeemed = true;
                    break;
                }
            }
        }

        if (checkingAgain)
        {
            CheckAgainHandler(redeemed, created);
        }
    }

    private void JanusErrorHandler(string errorType, string errorMessage)
    {
        string errorString = "";
        // Unknown types fall to the default message, so every path sets a non-empty string and an
        // error is always shown.
        switch (errorType)
        {
            case "Invalid":
                errorString = "Some required information is either missing or invalid. Please try again.";
                break;
            case "AlreadyRedeemed":
                errorString = "This activation code has already been activated under a different email address.";
                break;
            case "AlreadyOwned":
                errorString = "This activation code has already been activated for your email address.";
                break;
            case "InvalidActivationKey":
                errorString = "Sorry, the code you entered is not valid. Please try a different activation code.";
                break;
            default: // "ActivationFailed...etc"
                errorString = "Sorry, an error occurred. Please try again and if the problem persists, please email help@cards.example";
                break;
        }
        
        if (!string.IsNullOrEmpty(errorString)) { 
            activateModal.GetComponent<ActivatePage>().OnLoginError(new LoginErrorMessageEvent(errorString));
        }
    }
    private void CheckAgainHandler(bool redeemed, bool created)
    {
        // Only a redeemed gift unlocks. These calls set the unlock, mark this device as purchased
        // and then move on past validation.
        if (redeemed)
        {
            AccessControl.SetFullCalendarExperienceUnlock();
            AccessControl.SetLocalDeviceSuccessfullyPurchased();
            AccessControl.AdvanceAfterValidation(); 
        }
        else if (created)
        {
            MobileCheckAgainFailure.SetActive(true);
            CheckAgainMobileButton.interactable = true;
            CheckAgainMobileButtonText.text = "Check my account";
        }
        else
        {
            MobileCheckAgainFailure.SetActive(true);
            CheckAgainMobileButton.interactable = true;
            CheckAgainMobileButtonText.text = "Check my account";
        }
    }


    private static bool IsInternetConnectionLost()
    {
        return (Application.internetReachability == NetworkReachability.NotReachable);
    }

    private void DisplayInternetError()
    {
        // Resets the check-again button so the user can retry, and shows the connection message on
        // the activate page.
        MobileCheckAgainFailure.SetActive(true);
        CheckAgainMobileButton.interactable = true;
        CheckAgainMobileButtonText.text = "Check my account";
        activateModal.GetComponent<ActivatePage>().OnLoginError(new LoginErrorMessageEvent("Please check your internet connection and try again."));
    }

    public void CheckAgainMobile()
    {
        // The button stays disabled with a "Checking..." label until the async check finishes.
        // Every failure path re-enables it, while the redeemed path leaves it disabled.
        MobileCheckAgainFailure.SetActive(false);

        CheckAgainMobileButton.interactable = false;
        CheckAgainMobileButtonText.text = "Checking...";

        CheckOwnedDigitalGifts(true);
    }
    public void GoToLoginScene()
    {
        PlayerPrefs.SetInt("AnonUser", 0);
    }

    public void LogoutButton()
    {
        // Clears the session and flags the user as anonymous. It then swaps the button groups and
        // loads the login scene.
        AccessControl.Logout();
        PlayerPrefs.SetInt("AnonUser", 1);
        AnonButtons.SetActive(true);
        LoggedInButtons.SetActive(false);
        SceneNavigator.GoToScene("LoginScreen");
    }

    public void OpenLearnMoreLink()
    {
        Application.OpenURL(LoginConfig.adventLearnMoreLink);
    }

    public void ShowActivateModal()
    {
        activateModal.SetActive(true);
        gameObject.SetActive(false);
    }

    public void ShowUpsellModal()
    {
        activateModal.SetActive(false);
        gameObject.SetActive(true);
    }

    public void CloseUpsell()
    {
        // Destroys the parent object, which removes this upsell screen together with its siblings.
        Destroy(transform.parent.gameObject);
    }


    public void IAPSuccess(Product product, Order order)
    {
        // Any purchase success event closes the screen, while a restore closes it only when it
        // succeeded and the Advent product reports as purchased.
        CloseUpsell();
    }

    public void OnRestorePurchasesFinished(bool successful)
    {
        if (successful && IAP.Instance.AdventIsPurchased)
        {
            CloseUpsell();
        }
    }

}
