using System;
using UnityEngine.Purchasing;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// A prefab to help an extender connect a button to IAPManager.
    /// </summary>
    /// 
	[RequireComponent(typeof(DynamicButton))]
    [AddComponentMenu("Unity IAP/IAP Button Extended (VelteNor)")]
    [HelpURL("https://docs.unity3d.com/Manual/UnityIAP.html")]
    public class IAPButtonExtended : MonoBehaviour
    {
        /// <summary>
        /// The type of button (purchase or restore).
        /// </summary>
        public enum ButtonType
        {
            /// <summary>
			/// A standard purchase button with fixed product identifier.
            /// </summary>
            Purchase,

            /// <summary>
            /// A restore purchases button.
            /// </summary>
            Restore
        }

		/// <summary>
		/// Hidden from the default inspector but still serialised, because the field is public.
		/// </summary>
		[HideInInspector]
        /// <summary>
        /// The unique identifier for the in-app product in the product catalog.
        /// </summary>
        public string productId;

        /// <summary>
        /// Whether this is a standard purchase button or restore purchases button
        /// </summary>
        [Tooltip("The type of this button, can be either a purchase or a restore button")]
        public ButtonType buttonType;

        /// <summary>
        /// A <see cref="UnityEvent"/> that fires after this button's product's transaction has succeeded.
        /// </summary>
        [Tooltip("Event fired after a successful purchase of this product")]
        public OnPurchaseCompletedEvent onPurchaseComplete;

        /// <summary>
        /// A <see cref="UnityEvent"/> that fires after this button's product's transaction has failed.
        /// </summary>
        [Tooltip("Event fired after a failed purchase of this product")]
        public OnPurchaseFailedEvent onPurchaseFailed;

        /// <summary>
        /// The <see cref="UI.Text"/> component to display the localized in-app product's title.
        /// </summary>
        [Tooltip("[Optional] Displays the localized title from the app store")]
        public Text titleText;

        /// <summary>
        /// The <see cref="UI.Text"/> component to display the localized in-app product's description.
        /// </summary>
        [Tooltip("[Optional] Displays the localized description from the app store")]
        public Text descriptionText;

        /// <summary>
        /// The <see cref="UI.Text"/> component to display the localized in-app product's price.
        /// </summary>
        [Tooltip("[Optional] Displays the localized price from the app store")]
        public Text priceText;

        void Start()
        {
            // DynamicButton is required but Button is looked up. Without a Button, clicks are not
            // wired.
            var button = GetComponent<Button>();

            if (buttonType == ButtonType.Purchase)
            {
                if (button) {
					button.onClick.AddListener(PurchaseProduct);
				}

				if (string.IsNullOrEmpty(productId)) {
					Debug.LogError("IAPButton productId is empty");
				}
				// HasProduct is false until the store initialises, so this warning also appears
				// when Start runs before OnInitialized.
				if (IAPManager.Instance != null && !IAPManager.Instance.HasProduct(productId)) {
					Debug.LogWarning("The product catalog has no product with the ID \"" + productId + "\"");
				}
            }
            else if (buttonType == ButtonType.Restore)
            {
                if (button) {
					button.onClick.AddListener(Restore);
				}
            }
        }

        void OnEnable()
        {
			// If IAPManager does not exist yet, nothing subscribes, and this is not retried until
			// the next enable.
			if (IAPManager.Instance == null) {
				return;
			}

            if (buttonType == ButtonType.Purchase)
            {
                UpdateText();

                IAPManager.Instance.onPurchaseComplete += OnPurchaseComplete;
                IAPManager.Instance.onPurchaseFailed += OnPurchaseFailed;
                // Text is refreshed again once the store is ready, since product metadata is
                // unavailable before that.
                IAPManager.Instance.onInitialised += UpdateText;
            }
        }

        void OnDisable()
        {
			if (IAPManager.Instance == null) {
				return;
			}

            if (buttonType == ButtonType.Purchase)
            {
                // Removes the same handlers added in OnEnable. Restore buttons never subscribed.
                IAPManager.Instance.onPurchaseComplete -= OnPurchaseComplete;
                IAPManager.Instance.onPurchaseFailed -= OnPurchaseFailed;
                IAPManager.Instance.onInitialised -= UpdateText;
            }
        }

        void PurchaseProduct()
        {
            if (buttonType == ButtonType.Purchase)
            {
                Debug.Log("IAPButton.PurchaseProduct() with product ID: " + productId);
                // Assumes IAPManager.Instance exists when the button is clicked.
                IAPManager.Instance.InitiatePurchase(productId);
            }
        }

        void Restore()
        {
            if (buttonType == ButtonType.Restore)
            {
                IAPManager.Instance.RestorePurchases();
            }
        }

        public void OnPurchaseComplete(Product product)
        {
			// Fires only for this button's product, because every button hears every purchase.
			if (product.definition.id == productId)
				onPurchaseComplete.Invoke(product);
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
			// Fires for any failed product, including the null product sent when the store is not
			// ready.
			onPurchaseFailed.Invoke(product, reason);
        }

        public void UpdateText()
        {
			var product = IAPManager.Instance.GetProduct(productId);
			// Nothing changes until the store returns the product, so any existing text stays.
			if (product != null) {
				if (titleText != null) titleText.text = product.metadata.localizedTitle;
				if (descriptionText != null) descriptionText.text = product.metadata.localizedDescription;
				if (priceText != null) priceText.text = product.metadata.localizedPriceString;
			}
        }

        [Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<Product> {}

        [Serializable]
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> {}
    }
}
