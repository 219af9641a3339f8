// Stand-in for Unity IAP's generated GooglePlayTangle (the app's hidden Google Play key): it holds and decodes nothing.
namespace UnityEngine.Purchasing.Security
{
    public class GooglePlayTangle
    {
        public static byte[] Data() => new byte[0];
    }
}
