// Stand-in for Unity IAP's StandardPurchasingModule: says which store the app talks to (StandInStore.appStore).
namespace UnityEngine.Purchasing
{
    public enum AppStore { NotSpecified, GooglePlay, AmazonAppStore, UDP, MacAppStore, AppleAppStore, WinRT, fake }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
        public AppStore appStore => StandInStore.appStore;
    }
}
