/*
 * Shows one login page at a time in response to LoginManager's event keys: the standard-flow key
 * opens sign-in, the purgatory key opens the activation page, and error events go to whichever
 * page is current. Pages are picked once in Setup, with the buy page chosen by device, and
 * ShowPage keeps currentPage so the previous page is hidden first.
 */
using Advent.API;
using Advent.Core;
using UnityEngine;

public class LoginUIManager : MonoBehaviour
{
    [Header("Sign In Page")]
    [SerializeField] private LoginPage signOnPageDesktop;
    
    [Header("Register Page")]
    [SerializeField] private LoginPage registerPageDesktop;
    
    [Header("Activation Page")]
    [SerializeField] private LoginPage activationPageDesktop;
    
    [Header("Buy Page")]
    [SerializeField] private LoginPage buyPageDesktop;
    [SerializeField] private LoginPage buyPageMobile;

    private LoginPage currentPage;
    private LoginPage signOnPage;
    private LoginPage registerPage;
    private LoginPage activationPage;
    private LoginPage buyPage;
	
    /// <summary>
    /// Listeners are added before Setup, and OnDestroy removes the same three handlers.
    /// </summary>
    void Awake()
    {
        EventManager.instance.AddEventListener(LoginManager.LOGIN_STANDARD_FLOW_KEY, StartStandardLoginFlow);
        EventManager.instance.AddEventListener(LoginManager.LOGIN_DISPLAY_ERROR_KEY, OnLoginError);
        EventManager.instance.AddEventListener(LoginManager.LOGIN_GO_TO_PURGATORY_KEY, OnOpenPurgatory);
        Setup();
    }

    void Setup()
    {
        signOnPage = signOnPageDesktop;
        registerPage = registerPageDesktop;
        
        // Only the buy page differs by device; the others always use the desktop instance.
        buyPage = DeviceUtils.isMobileDevice() ? buyPageMobile : buyPageDesktop;
        
        activationPage = activationPageDesktop;
        
        // All five pages start hidden, including the unused buy variant.
        signOnPageDesktop.Hide();
        registerPageDesktop.Hide();
        activationPageDesktop.Hide();
        buyPageDesktop.Hide();
        buyPageMobile.Hide();
    }

    private void StartStandardLoginFlow(object e)
    {
        ShowSignInPage();
    }

    private void OnOpenPurgatory(object e)
    {
        Debug.Log("[Login UI Manager] Opening Purgatory Page");
        ShowActivationPage();
    }

    public void ShowSignInPage()
    {
        ShowPage(signOnPage);
    }
    
    public void ShowRegisterPage()
    {
        ShowPage(registerPage);
    }

    public void ShowActivationPage()
    {
        ShowPage(activationPage);
    }

    public void ShowBuyPage()
    {
        ShowPage(buyPage);
    }

    /// <summary>
    /// Clears both AccessControl and the API session before returning to sign-in.
    /// </summary>
    public void LogoutAndReturnToSignIn()
    {
        AccessControl.Logout();
        AGIApiManager.Instance.Logout();
        ShowSignInPage();
    }

    /// <summary>
    /// Hides the previous page first; the first call has none to hide.
    /// </summary>
    public void ShowPage(LoginPage page)
    {
        if (currentPage != null)
        {
            currentPage.Hide();
        }
        
        page.Show();
        
        currentPage = page;
    }


    /// <summary>
    /// The payload must be a LoginErrorMessageEvent; a non-null payload of another type makes the
    /// cast throw.
    /// </summary>
    public void OnLoginError(object e)
    {
        var error = (LoginErrorMessageEvent)e;
        currentPage.OnLoginError(error);
    }

    void OnDestroy()
    {
        EventManager.instance.RemoveEventListener(LoginManager.LOGIN_STANDARD_FLOW_KEY, StartStandardLoginFlow);
        EventManager.instance.RemoveEventListener(LoginManager.LOGIN_DISPLAY_ERROR_KEY, OnLoginError);
        EventManager.instance.RemoveEventListener(LoginManager.LOGIN_GO_TO_PURGATORY_KEY, OnOpenPurgatory);
    }
}
