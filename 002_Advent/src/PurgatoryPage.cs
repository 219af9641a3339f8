/*
 * Page of purchase, learn-more and logout actions, with buy buttons chosen by device.
 */
using Advent.API;
using Advent.Core;
using UnityEngine;

public class PurgatoryPage : LoginPage
{
    [Header("Purgatory Page Elements")]
    [SerializeField] private GameObject desktopBuyButton;
    [SerializeField] private GameObject mobileBuyButton;
    [SerializeField] private GameObject restorePurchaseButton;

    protected override void Start()
    {
        // Keeps the base submit wiring.
        base.Start();

        var mobile = DeviceUtils.isMobileDevice();
        
        desktopBuyButton.SetActive(!mobile);
        mobileBuyButton.SetActive(mobile);
        
        // Restore purchases is offered only on mobile.
        restorePurchaseButton.SetActive(mobile);
    }
    
    protected override void OnSubmitClicked()
    {
       
    }

    public void LogoutFromPurgatory()
    {
        AccessControl.Logout();
        AGIApiManager.Instance.Logout();
        
        // After logging out it dispatches the standard-flow key, which LoginUIManager answers by
        // showing the sign-in page.
        EventManager.instance.DispatchEvent(LoginManager.LOGIN_STANDARD_FLOW_KEY);
    }
    
    /// <summary>
    /// Links come from LoginConfig.
    /// </summary>
    public void OpenDesktopPurchaseLink()
    {
        Application.OpenURL(LoginConfig.desktopPurchaseLink);
    }

    public void OpenLearnMoreLink()
    {
        Application.OpenURL(LoginConfig.adventLearnMoreLink);
    }
}
