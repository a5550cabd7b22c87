/*
 * Wraps Unity IAP for a single non-consumable product that turns off ads. The first instance
 * survives scene loads and starts store initialization; the initialization callbacks record a
 * status and keep the controller and extensions. OnPurchaseClicked starts a purchase only if
 * initialization succeeded, and ProcessPurchase disables ads through GameController before
 * reporting completion. Analytics events mark each step and failure.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;

public class IAPController : MonoBehaviour, IStoreListener {

    public static IAPController instance;

    public static string NO_ADV_ID = "no_adv";

    private IStoreController controller;
    private IExtensionProvider extensions;

    /// <summary>
    /// Holds one of the INITIALIZE_ constants; GetInitializeStatus exposes it.
    /// </summary>
    private int initializeStatus;
    public static int INITIALIZE_OK = 1;
    public static int INITIALIZE_FAILED = 2;
    public static int INITIALIZE_WAIT = 0;

    private int purchaseStatus;
    public static int PURCHASE_OK = 1;
    public static int PURCHASE_FAILED = 2;
    public static int PURCHASE_EMPTY = 0;

    void Awake() {
        if (instance == null) {
            DontDestroyOnLoad(gameObject);
            instance = this;
            Init();
        } else if (instance != this) {
            Destroy(gameObject);
        }
    }

    void Init() {
        initializeStatus = INITIALIZE_WAIT;
        purchaseStatus = PURCHASE_EMPTY;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(NO_ADV_ID, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }

    //Purchase part
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        // Called by Unity IAP on success; the stored controller is what lets OnPurchaseClicked
        // start purchases.
        initializeStatus = INITIALIZE_OK;

        this.controller = controller;
        this.extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        initializeStatus = INITIALIZE_FAILED;

        Analytics.CustomEvent("purchase_error_0");
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
        purchaseStatus = PURCHASE_FAILED;

        ModalController.instance.ShowToast("Purchase failed");
        Analytics.CustomEvent("purchase_error_2");
    }

    /// <summary>
    /// Every processed product arrives here, including ones restored on Apple; only no_adv disables
    /// ads, and Complete tells IAP the purchase is finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        Analytics.CustomEvent("purchase_ok");

        if (String.Equals(e.purchasedProduct.definition.id, NO_ADV_ID, StringComparison.Ordinal)) {
            GameController.control.DisableAd();

            ModalController.instance.ShowToast("Purchase successful");
            Analytics.CustomEvent("purchase_given");
        }

        purchaseStatus = PURCHASE_OK;

        return PurchaseProcessingResult.Complete;
    }

    public int GetInitializeStatus() {
        return initializeStatus;
    }

    public void OnPurchaseClicked(string productId) {
        Analytics.CustomEvent("purchase", new System.Collections.Generic.Dictionary<string, object> { { "item", productId } });

        // controller is null until initialization succeeds, so earlier clicks show a failure
        // toast.
        if (controller != null) {
            controller.InitiatePurchase(productId);
        } else {
            Analytics.CustomEvent("purchase_error_1");

            ModalController.instance.ShowToast("Purchase failed");
        }

    }

    /// <summary>
    /// Does nothing before initialization; the restore result itself is ignored, as restored
    /// products come through ProcessPurchase.
    /// </summary>
    public void RestoreTransactions() {
        if (extensions != null) {
            var apple = extensions.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {});
        }       
    }

}
