// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): no store key is held, so every receipt is refused.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; private set; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public class InvalidSignatureException : IAPSecurityException
    {
    }

    public class CrossPlatformValidator
    {
        /// <summary>
        /// The keys are ignored in this stub, while Unity's validator keeps them to check receipt
        /// signatures.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("No store key to validate the receipt with");
        }
    }

    public class GooglePlayTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }

    public class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
