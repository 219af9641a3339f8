// Stand-in for Unity IAP's receipt validator (UnityEngine.Purchasing.Security): it holds no store key and validates
// no receipt, so every Validate throws IAPSecurityException, the path the code takes for an invalid receipt.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt { }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt) =>
            throw new IAPSecurityException("Stand-in validator: no receipt is valid.");
    }
}
