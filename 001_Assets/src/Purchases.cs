/*
 * Wraps Unity IAP for the game: it registers the game's purchase lots as consumable products, runs
 * one purchase at a time, checks each Google Play receipt with the server through PlayerApi, and
 * reports the outcome to a callback stored per product id. Setup goes Initialize, then
 * UnityPurchasing.Initialize, then OnInitialized, which stores the controller. Initialize is
 * reached from Start or from UpdateStrategyGameInstance. BuyProductById records the callback and
 * sets _purchaseInProgress, and the store answers through OnPurchaseFailed or ProcessPurchase.
 * ProcessPurchase leaves the purchase pending while the Validate coroutine confirms it, retries it
 * later through ProcessLostPurchases, or gives up after a counted number of failures. The FB
 * classes are plain field holders whose names match JSON keys.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.Logs;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Net;
using Assets.Scripts.Game.UI;
using FyberPlugin;
using Evrino.MadDogs;
using Evrino.MadDogs.Fundamental;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.Purchasing;
using GameDevWare.Serialization;
using UnityEngine.Purchasing.Security;
using System.Collections;
using Assets.Plugins.Async;
using Evrino.MadDogs.Server.Api.Rest;
using PurchaseLot = Evrino.MadDogs.GameParameters.Purchases;


/// <summary>
/// Store listener that lives across scenes; the static controller, the callbacks map and the
/// in-progress flag tie the buy, fail and validation paths together.
/// </summary>
public class Purchases : MonoBehaviour, IStoreListener
    {

        private static IStoreController _storeController; // The Unity Purchasing system.
        private static IExtensionProvider _storeExtensionProvider; // The store-specific Purchasing subsystems.

        private bool _purchaseInProgress;

        private static readonly ILog Log = UnityLogManager.Default.GetLogger(typeof(Purchases));

        /// <summary>
        /// Result callbacks keyed by product id, each called as (productId, success, errorMessage)
        /// and removed once called.
        /// </summary>
        private readonly Dictionary<string, System.Action<string, bool, string>> callbacks
            = new Dictionary<string, System.Action<string, bool, string>>();

        private List<PurchaseLot> purchases = new List<PurchaseLot>();
        private List<Tax> tax = new List<Tax>();
        private PlayerApi _playerApi;
        private bool isInitialized;
        private InitializationFailureReason initializeError;
        private FBProducts fbProducts;
        private StrategyGameInstance stratagyInstance;

        /// <summary>
        /// Purchases whose server check failed but still have retries left; they stay pending in
        /// the store until replayed.
        /// </summary>
        private List<PurchaseEventArgs> _lostPurchases = new List<PurchaseEventArgs>();
        /// <summary>
        /// Number of failed server checks allowed per receipt signature before the purchase is
        /// confirmed anyway.
        /// </summary>
        private int maxTryCount = 5;

       

        public static Purchases Instance { get; private set; }

        /// <summary>
        /// The first instance becomes Instance; every instance, including later ones, is kept
        /// across scene loads.
        /// </summary>
        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            DontDestroyOnLoad(transform.gameObject);            
        }

        // Use this for initialization
        private IEnumerator Start()
        {


            // With no instance set yet the coroutine ends here, and initialization must then come
            // through UpdateStrategyGameInstance.
            if (stratagyInstance == null)
            {
                yield break;
            }

            while (stratagyInstance == null)
            {
                stratagyInstance = (StrategyGameInstance) FindObjectOfType(typeof (StrategyGameInstance));
                yield return null;
            }

            // Waits until game data has loaded without errors, because the product list and taxes
            // are read from it.
            while (stratagyInstance.Loading == null || stratagyInstance.Loading.IsCompleted == false ||
                   stratagyInstance.Loading.HasErrors)                
            {
                yield return null;
            }

            Initialize(stratagyInstance.GameData.GetPurchases().ToList(),
                                stratagyInstance.PlayerApi,
                                stratagyInstance.GameData.GetTaxes().ToList());
        }

        



        /// <summary>
        /// Every early exit calls the callback with false and a message, except a call made while
        /// another purchase is in progress, which returns without calling it.
        /// </summary>
        public void BuyProductById(string productId, System.Action<string, bool, string> callback)
        {
            if (_playerApi == null)
            {
                Log.Error("playerApi is null");
                callback(productId, false, "Please relogin");
                return;
            }

            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                if (_purchaseInProgress)
                    return;

                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = _storeController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    _purchaseInProgress = true;
                    // Replaces any earlier callback for the same product, so only the latest
                    // caller hears the result.
                    DictionaryExtend.AddOrUpdate(callbacks, productId, callback);

                    // ... buy the product. Expect a response either through ProcessPurchase or 
                    // OnPurchaseFailed asynchronously.
                    _storeController.InitiatePurchase(product);
                }
                else
                {
                    Log.Error("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    callback(productId, false, "Not purchasing product, either is not found or is not available for purchase");
                }

            }
            else
            {
                Log.Error("BuyProductID FAIL. Not initialized.");
                callback(productId, false, GetInitializeError());
            }
        }

        

        /// <summary>
        /// The lists and PlayerApi are replaced on every call, but the store is configured only
        /// once; later calls just refresh the data that validation and prices use.
        /// </summary>
        public void Initialize(List<PurchaseLot> purchases, PlayerApi playerApi, List<Tax> tax)
        {
            Log.Debug("Initialized");
            this.purchases = purchases;
            this.tax = tax;
            _playerApi = playerApi;

            //If we've already been initialized, then return.
            if (IsInitialized())
            {
                return;
            }

            //Initialize Unity IAP with the game's products.
            //After Initialization has completed, Unity will call back into this
            //script via the OnInitialized() and OnInitializeFailed() methods.
            ConfigurationBuilder Builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var lot in purchases)
            {
                // Every lot is registered as consumable, so the store expects each purchase to be
                // confirmed before the same product can be bought again.
                Builder.AddProduct(lot.Id, ProductType.Consumable);
            }
            UnityPurchasing.Initialize(this, Builder);
            // Set as soon as setup is requested, so repeated calls do not register twice;
            // OnInitialized or OnInitializeFailed later overwrite it with the real outcome.
            isInitialized = true;
        }

        public bool IsInitialized()
        {
            return isInitialized;
        }

        /// <summary>
        /// Adopts a new game instance's PlayerApi at once and starts store setup from its data only
        /// if setup has not begun.
        /// </summary>
        public void UpdateStrategyGameInstance(StrategyGameInstance st)
        {
            _playerApi = st.PlayerApi;
            stratagyInstance = st;

            if (isInitialized == false)
            {
            Instance.Initialize(stratagyInstance.GameData.GetPurchases().ToList(), 
                                stratagyInstance.PlayerApi,
                                stratagyInstance.GameData.GetTaxes().ToList());
            }
        }
            

       
        // --- IStoreListener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _storeController = controller;
            _storeExtensionProvider = extensions;

            // Counts as initialized only when the store supplied both the controller and the
            // extensions.
            isInitialized = (_storeController != null && _storeExtensionProvider != null);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            isInitialized = false;
            initializeError = error;
            Log.Error(error.ToString());
        }

        /// <summary>
        /// Turns the stored failure reason into user text; any reason other than the first two is
        /// reported as an unknown app.
        /// </summary>
        public string GetInitializeError()
        {
            switch (initializeError)
            {
                case InitializationFailureReason.PurchasingUnavailable:
                    return "In-App Purchases disabled in device settings.";
                case InitializationFailureReason.NoProductsAvailable:
                    return "No products available for purchase.";
                default:
                    return "The store reported the app as unknown.";
            }
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            string error = string.Empty;
            // The message stays empty when the user cancelled or no purchase of ours is running,
            // so callers can show nothing in those cases.
            if (_purchaseInProgress && p != PurchaseFailureReason.UserCancelled)
            {
                error = "Error: " + p.ToString();

                // A reason value outside the enum's named members is reported as billing being
                // unavailable.
                if (!System.Enum.IsDefined(typeof(PurchaseFailureReason), p))
                {
                    error = "Billing Unavailable.";
                }
            }

            System.Action<string, bool, string> callback;
            if (callbacks.TryGetValue(i.definition.id, out callback))
            {
                callback(i.definition.id, false, error);
                callbacks.Remove(i.definition.id);
            }

            // Cleared after every failure so a new purchase can start.
            _purchaseInProgress = false;
            // A product purchase attempt did not succeed. Check i to find 
            // out which product had the problem. Check p to find the reason.  
            Log.Error("Purchase Failed " + p.ToString());
            Log.Debug("Has receipt " + i.hasReceipt);
            
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            // A purchase with no receipt cannot be checked, so the user is notified and it is
            // marked complete, which makes the store drop it.
            if (e.purchasedProduct == null || string.IsNullOrEmpty(e.purchasedProduct.receipt))
            {
                Log.Error("Product information is corrupted");
                UiManager ui = FindObjectOfType<GameInstance>().UiManager;
                if (ui != null)
                {
                    ui.PopUpHelper.Notification(ui.StrategyGameInstance.GameData.LocalizationStrings.ErrorOccuredTitle(),
                        ui.StrategyGameInstance.GameData.LocalizationStrings.ErrorBuyDescription(),
                        "OK");
                }
                return PurchaseProcessingResult.Complete;
            }
            
            // If validation stops with an error, such as an unreadable receipt, the buyer's
            // callback gets a support message; the raw error is added only in test builds.
            new Coroutine<MarketReceiptResponse>(Validate(e)).ContinueWith(p =>
            {
                if (p.HasErrors && _purchaseInProgress)
                {
                    _purchaseInProgress = false;

                    Log.Error(p.Error.Message);
                    System.Action<string, bool, string> callback;
                    if (callbacks.TryGetValue(e.purchasedProduct.definition.id, out callback))
                    {
                        string error = "Please contact technical support. " + (!BuildParameters.IsTestBuild ? string.Empty : p.Error.Message);
                        callback(e.purchasedProduct.definition.id, false, error);
                        callbacks.Remove(e.purchasedProduct.definition.id);
                    }
                }
            });     
            // Pending keeps the purchase open in the store until Validate confirms it, so an
            // interrupted check is not lost.
            return PurchaseProcessingResult.Pending;

        }

        /// <summary>
        /// The receipt is a JSON wrapper whose Payload is itself JSON holding the Google Play
        /// purchase data ("json") and its "signature"; a missing key or wrong type throws and ends
        /// the coroutine with an error.
        /// </summary>
        IEnumerable Validate(PurchaseEventArgs e)
        {
            bool success = false;
            Log.Debug("receipt " + e.purchasedProduct.receipt);
            string error = string.Empty;
            string receipt = e.purchasedProduct.receipt;
            var wrapper = Json.Deserialize<Dictionary<string, object>>(receipt);
            if (wrapper == null)
            {
                throw new InvalidReceiptDataException();
            }


            var payload = (string)wrapper["Payload"];
            var details = Json.Deserialize<Dictionary<string, object>>(payload);
            var json = (string)details["json"];
            var sig = (string)details["signature"];

            Log.Debug("INAPP_PURCHASE_DATA " + json);
            Log.Debug("INAPP_DATA_SIGNATURE " + sig);

            var process = _playerApi
                .VerifyGoogleReceipt(json, sig);
            // Waits for the server check without letting its failure throw here, so the failure
            // branch below can run.
            yield return process.IgnoreFault();            
            if (process.HasErrors == false)
            {
                if (_storeController == null)
                {
                    throw new System.ArgumentNullException("storeController");
                }
                Log.Debug("ConfirmPendingPurchase " + e.purchasedProduct);
                // Confirming only after the server accepted the receipt finishes the consumable,
                // so it can be bought again.
                _storeController.ConfirmPendingPurchase(e.purchasedProduct);
            }
            else
            {
                // Example with maxTryCount 5: the first failure stores 1 and keeps the purchase
                // pending; after five failures the sixth reads 5, deletes the key and confirms the
                // purchase without a server grant.
                if (!TryFailedPurchaseLater(sig))
                {
                    _storeController.ConfirmPendingPurchase(e.purchasedProduct);   
                }
                else if (!_lostPurchases.Contains(e))
                {
                    _lostPurchases.Add(e);
                }
                process.TrySetFailed(process.Error);
            }
            // The callback is told the outcome even when the purchase stays pending for a retry.
            success = !process.HasErrors;
            if (!success)
            {
                error = process.Error.Message;
            }
            
            System.Action<string, bool, string> callback;
            if (callbacks.TryGetValue(e.purchasedProduct.definition.id, out callback))
            {
                Log.Debug("CALLBACK with success=" + success);
                callback(e.purchasedProduct.definition.id, success, error);
                callbacks.Remove(e.purchasedProduct.definition.id);
            }

            _purchaseInProgress = false;

            yield return null;

        }

        /// <summary>
        /// Counts failures per receipt signature in PlayerPrefs, so the count survives restarts; a
        /// missing key reads as 0.
        /// </summary>
        private bool TryFailedPurchaseLater(string p)
        {
            bool canTryLater = true;
            int key = PlayerPrefs.GetInt(p);
            if (key >= maxTryCount)
            {
                PlayerPrefs.DeleteKey(p);
                canTryLater = false;
            }
            else
            {
                PlayerPrefs.SetInt(p, ++key);
            }

            Log.Debug(string.Concat("TryFailedPurchaseLater count=", key, " key=", p));
            return canTryLater;
        }

        /// <summary>
        /// Replays every stored purchase through ProcessPurchase. The list is swapped for a new one
        /// first, so purchases that fail again during the replay land in a fresh list rather than
        /// the one being looped over.
        /// </summary>
        public void ProcessLostPurchases()
        {
            if (_lostPurchases == null)
            {
                return;
            }

            Log.Debug("ProcessLostPurchases count=" + _lostPurchases.Count);

            var lots = new List<PurchaseEventArgs>();
            lots.AddRange(_lostPurchases);
            _lostPurchases = new List<PurchaseEventArgs>();

            foreach (var l in lots)
            {
                ProcessPurchase(l);
            }


        }

        /// <summary>
        /// Shows the store's localized price with up to two decimals and the ISO code, e.g. 4.99
        /// gives "4.99 USD" and 5.00 gives "5 USD"; it returns an empty string when the store or
        /// product is missing.
        /// </summary>
        public string GetPrice(PurchaseLot lot)
        {
            if (_storeController == null)
            {
                Log.Error("storeController is Null");
                return string.Empty;
            }

            var product = _storeController.products.WithID(lot.Id);
            if (product == null)
            {
                return string.Empty;
            }
            return product.metadata.localizedPrice.ToString("0.##") + " " + product.metadata.isoCurrencyCode;

        }

        /// <summary>
        /// Adds VAT from the tax entry whose Id equals the currency code, with no VAT when none
        /// matches; e.g. price 10 with Vat 0.2 and "EUR" gives "12 EUR".
        /// </summary>
        private string PriceWithVAT(decimal price, string currencity)
        {
            var currentTax = tax.FirstOrDefault(x => x.Id == currencity);
            float vat = 0;
            if (currentTax != null)
                {
                    vat = currentTax.Vat;
                Log.Debug(string.Concat("currencity = ", currencity, " price = ", price, " VAT = ", vat));
                }
            // The sum is done in float and formatted to at most two decimals.
            string priceWithVAT = ((float)price + (float)price * vat).ToString("0.##") + " " + currencity;
            Log.Debug("Total price = " + priceWithVAT);
            return priceWithVAT;
        }

    }

    public class FBPurchase
    {
        public string app_id;
        public string developer_payload;
        public string payment_id;
        public string product_id;
        public string purchase_time;
        public string purchase_token;
        public string signed_request;
    }

    public class FBProduct
    {
        public string title;
        public string product_id;
        public string product_type;
        public string description;
        public string price;
        public string price_amount_cents;
        public string price_currency_cod;
    }

    public class FBProducts
    {
        public FBProduct[] products;
        public string user_currency;
        public string usd_exchange;
        public string usd_exchange_inverse;
        public string useExchenge;
    }
