/*
 * Wraps Android in-app billing behind a buy and restore interface driven by a MonoBehaviour. Init
 * points each Id at this component's product info list and starts billing with an inventory query.
 * Buy only records a single pending Response; Update later checks connectivity, billing support
 * and the product list before calling the plugin, counting a 20 second timeout. Plugin events from
 * GoogleIABManager fill the product info list, consume purchases tagged with the consumable
 * payload, raise TransactionSucceeded and finish the pending Response through InvokeResponse,
 * which clears it so a new Buy can start. Restore reuses the inventory query and counts purchases
 * carrying the non-consumable payload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(ReceiptValidator))]
public class Iap : MonoBehaviour
{
    #region Types

    /// <summary>
    /// Negative values are failures, Succeeded is 1 and Unknown is 0; Pending is returned at once
    /// by Buy while another purchase is still outstanding.
    /// </summary>
    public enum BuyResult
    {
        Unknown = 0,
        Succeeded = 1,
        Disabled = -1,
        Error = -2,
        ErrorConnectionDisabled = -3,
        ErrorProductList = -4,
        Timeout = -10,
        Cancelled = -11,
        Pending = -12,
        ValidationFailed = -13
    };

    /// <summary>
    /// A serialized product: a default store id plus optional per-platform ids, whose id can be a
    /// format string that takes a quantity.
    /// </summary>
    [Serializable]
    public class Id
    {
        #region MEMBERS

        [SerializeField]
        private string _name;

        public string Name
        {
            get { return _name; }
        }

        [SerializeField]
        private string _defaultId;
        [SerializeField]
        private bool _consumable = false;
        [SerializeField]
        private int _expectedPriceTier = 0;
        [SerializeField]
        private List<PlatformId> _platformIds = null;

        #endregion

        #region METHODS
        /// <summary>
        /// Delegates to ProductInfoProvider, which Init sets to Iap.GetProductInfo; before Init it
        /// returns null.
        /// </summary>
        public ProductInfo GetProductInfo(int quantity)
        {
            return ProductInfoProvider == null ? null : ProductInfoProvider(this, quantity);
        }

        public bool HasValue
        {
            // True when a default id is set or any platform entry exists; _platformIds must not be
            // null here.
            get { return !string.IsNullOrEmpty(_defaultId) || _platformIds.Count > 0; }
        }

        public int ExpectedPriceTier
        {
            get { return _expectedPriceTier; }
        }

        public string this[int quantity]
        {
            get
            {
                // Uses the entry for the running platform; without one, the quantity is ignored
                // and the default id is returned.
                var platform = Application.platform;
                var platformId = _platformIds.Find(pid => pid.Platform == platform);
                if (platformId != null)
                    return platformId.GetProductId(quantity);
                return _defaultId;
            }
        }

        public IEnumerable<string> GetProductsIds()
        {
            // The default id is yielded first even when a platform entry exists, so lookups match
            // both the default and the platform-specific ids.
            yield return _defaultId;

            var platform = Application.platform;
            var platformId = _platformIds.Find(pid => pid.Platform == platform);
            if (platformId == null) yield break;

            foreach (var pId in platformId.GetProductsIds()) yield return pId;
        }

        /// <summary>
        /// Extracts from ProductId the quantity of the reward 
        /// </summary>
        /// <param name="productId">Product id that is returned by vendor</param>
        /// <returns>Quantity that is extracted from vendor's product id.</returns>
        public int ExtractQuantity(string productId)
        {
            var platform = Application.platform;
            var platformId = _platformIds.Find(pid => pid.Platform == platform);
            if (platformId != null)
                return platformId.ExtractQuantity(productId);
            // Without a platform entry, only the default id maps to quantity 1 and any other id
            // gives 0.
            return productId == _defaultId ? 1 : 0;
        }

        public bool Consumable
        {
            get { return _consumable; }
        }

        /// <summary>
        /// Provides a mapping between the Id object and its product info
        /// This must be assigned before the product set may be used
        /// </summary>
        public Func<Iap.Id, int, ProductInfo> ProductInfoProvider;

        /// <summary>
        /// When _quantities is non-empty, _id is a format string whose {0} receives the quantity;
        /// for example "coins{0}" with quantities 10 and 50 yields "coins", "coins10" and
        /// "coins50".
        /// </summary>
        [Serializable]
        private class PlatformId
        {
            [SerializeField]
            private RuntimePlatform _platform;
            [SerializeField]
            private string _id = null;
            [SerializeField]
            private List<int> _quantities = null;

            public RuntimePlatform Platform
            {
                get { return _platform; }
            }

            /// <summary>
            /// Returns product id by quantity 
            /// </summary>
            /// <param name="quantity">Product quantity</param>
            /// <returns>Product id</returns>
            public string GetProductId(int quantity)
            {
                if (_quantities.Count == 0)
                    return _id;
                // A quantity not in the list falls back to the id formatted with an empty string,
                // so quantity 7 in the example above gives "coins".
                if (!_quantities.Contains(quantity))
                    return string.Format(_id, string.Empty);
                return string.Format(_id, quantity);
            }

            public IEnumerable<string> GetProductsIds()
            {
                if (_quantities.Count == 0)
                {
                    yield return _id;
                    yield break;
                }

                // The empty-formatted base id comes first, then one id per listed quantity.
                yield return string.Format(_id, string.Empty);
                foreach (var quantity in _quantities)
                    yield return string.Format(_id, quantity);
            }

            public int ExtractQuantity(string productId)
            {
                if (_quantities.Count == 0)
                    return productId == _id ? 1 : 0;
                // The base id counts as quantity 1 and a listed id returns its quantity, so
                // "coins50" gives 50; unmatched ids give 0.
                if (productId == string.Format(_id, string.Empty))
                    return 1;

                foreach (var quantity in _quantities)
                    if (productId == string.Format(_id, quantity))
                        return quantity;

                return 0;
            }
        }

        #endregion
    };

    /// <summary>
    /// ProductId is resolved through the Id indexer, so it depends on the running platform and on
    /// Quantity.
    /// </summary>
    public struct Transaction
    {
        public Id Id;
        public int Quantity;

        /// <summary>
        /// Return product Id from Vendor (depends on quantity)
        /// </summary>
        public string ProductId 
        { 
            get
            {
                return Id[Quantity];
            }
        }

        public string TransactionIdentifier;
        public string TransactionReceipt;
    };

    /// <summary>
    /// Store details for one product id; the Android path fills Price and FormattedPrice from the
    /// same sku price and leaves CurrencyCode empty.
    /// </summary>
    public class ProductInfo
    {
        public ProductInfo(
            string productId, 
            string title, 
            string description, 
            string price, 
            string formattedPrice, 
            string currencyCode) 
        {
            ProductId = productId;
            Title = title;
            Description = description;
            Price = price;
            FormattedPrice = formattedPrice;
            CurrencyCode = currencyCode;
        }

        public string ProductId { get; private set; }

        public string Title { get; private set; }

        public string Description { get; private set; }

        public string Price { get; private set; }

        public string FormattedPrice { get; private set; }

        public string CurrencyCode { get; private set; }
    };

    /// <summary>
    /// The one outstanding purchase: Requested flips once the store call is made, and Time adds up
    /// frame time toward Timeout.
    /// </summary>
    private class Response
    {
        public Transaction Transaction;
        public Action<BuyResult> Callback;
        public float Time;
        public bool Requested;
    };

    #endregion

    /// <summary>
    /// Carries a Transaction rebuilt from the store product id by CreateTransaction; on buy paths
    /// it fires before the pending callback.
    /// </summary>
    public event Action<Transaction> TransactionSucceeded;
    public event Action<Id, ProductInfo> ProductInfoReceived;
    public event Action ProductListReceived;

    #region INTERFACE

    /// <summary>
    /// Initializes in-app purchases
    /// </summary>
    /// <param name="ids">List of products ids that are to be used with the app or/and the application that
    /// needs to support (for example, old SKUs). Will be automatically adjusted with platform-dependent Ids.</param>
    public void Init(List<Id> ids) {
        // The list is kept by reference and each Id gets this component's lookup, so
        // Id.GetProductInfo works only after Init; InitInternal then starts billing and the first
        // inventory query.
        _iapIds = ids;

        foreach (var id in _iapIds)
        {
            id.ProductInfoProvider = GetProductInfo;
        }

        InitInternal();
    }

    /// <summary>
    /// Initiates the purchase of product by id. Callback is used to notify the caller of the result.
    /// </summary>
    /// <param name="id">Id of the product.</param>
    /// <param name="result">The callback which is called to notify the caller of the result.</param>
    public void Buy(Id id, Action<BuyResult> result) {
        Buy(id, result, 1);
    }

    /// <summary>
    /// Initiates the purchase of product by id. Callback is used to notify the caller of the result.
    /// </summary>
    /// <param name="id">Id of the product.</param>
    /// <param name="result">The callback which is called to notify the caller of the result.</param>
    /// <param name="quantity">Product's quantity. If == 1 then, uses "Id" instead of quantity.</param>
    public void Buy(Id id, Action<BuyResult> result, int quantity)
    {
        // Only one purchase may be outstanding; a second Buy gets Pending at once and its callback
        // is not stored.
        if (_response != null)
        {
            result(BuyResult.Pending);
            return;
        }

        Transaction trs = new Transaction();
        trs.Id = id;
        trs.Quantity = quantity;

        // Nothing is sent to the store here; Update makes the call on a later frame once its
        // checks pass.
        _response = new Response { Transaction = trs, Callback = result, Time = 0, Requested = false };
    }

    /// <summary>
    /// Restores all purchases
    /// </summary>
    /// <param name="result">The callback which is called to notify the caller of the result.</param>
    public void RestorePurchases(Action<bool, int> result) {
        // A later call replaces any earlier callback and restarts the count from zero; if an
        // inventory query is already waiting, its reply completes the restore.
        _restorePurchasesCallback = result;
        _numberOfRestoredPurchases = 0;
        RestorePurchasesInternal();
    }
      
    /// <summary>
    /// Gets all available Ids
    /// </summary>
    public List<Id> Ids {
        get {
            return _iapIds;
        }
    }

    IEnumerable<string> GetProductsIds() {
        foreach (var pId in _iapIds)
            foreach (var id in pId.GetProductsIds())
                yield return id;
    }

    Id FindId(string productId)
    {
        // Matches any id the Id can produce on this platform, including the default and the
        // empty-formatted base; the first Id in list order wins, and null is returned when none
        // match.
        return _iapIds.Find(id => id.GetProductsIds().Contains(productId));
    }

    Id FindId(string productId, int quantity)
    {
        return _iapIds.Find(id => id[quantity] == productId);
    }

    /// <summary>
    /// _response is cleared only after the callback returns, so a Buy issued from inside the
    /// callback receives Pending.
    /// </summary>
    void InvokeResponse(BuyResult result) {
        if (_response == null)
            return;

        _response.Callback(result);
        _response = null;
    }

    void Awake()
    {
        // Created here so handlers and GetProductInfo have a list before any inventory arrives;
        // AwakeInternal then subscribes to the plugin events.
        _productInfos = new List<ProductInfo>();
        _receiptValidator = GetComponent<ReceiptValidator>();
        AwakeInternal();
    }

    public ProductInfo GetProductInfo(Id id, int quantity)
    {
        // Matches on the id for the given quantity on the current platform; it returns null until
        // the product list has arrived.
        return _productInfos.Find(pi => pi.ProductId == id[quantity]);
    }

    public bool ValidateReceipt
    {
        get {
            // Reports whether a ReceiptValidator component was found on this object in Awake.
            return _receiptValidator != null;
        }
    }

    void RestorePurchasesCallbackSucceeded() {
        InvokeRestorePurchasesCallback(true);
    }

    /// <summary>
    /// Reports once with the count, then resets both so later inventory replies do not report
    /// again.
    /// </summary>
    void InvokeRestorePurchasesCallback(bool result) {
        if (_restorePurchasesCallback != null)
        {
            _restorePurchasesCallback(result, _numberOfRestoredPurchases);
            _restorePurchasesCallback = null;
            _numberOfRestoredPurchases = 0;
        }
    }

    #endregion

    #region PRIVATE

    /// <summary>
    /// Seconds a pending purchase may wait, counted in Update both before and after the store
    /// request.
    /// </summary>
    private static readonly float Timeout = 20.0f;
    /// <summary>
    /// Developer payloads sent with purchases; inventory replies use them to tell purchases to
    /// consume apart from ones to restore.
    /// </summary>
    private static readonly string ConsumablePayload = "consume";
    private static readonly string NonConsumablePayload = "nonconsume";

    [SerializeField]
    string _androidPublicKey;

   
    private Response _response;
    private List<Id> _iapIds;
    private Action<bool, int> _restorePurchasesCallback;
    private int _numberOfRestoredPurchases = 0;
    private List<ProductInfo> _productInfos;
    private ReceiptValidator _receiptValidator;
    private List<GooglePurchase> _purchases = new List<GooglePurchase>();
    /// <summary>
    /// Set by the plugin's billing events; Update refuses purchases with Disabled while it is
    /// false.
    /// </summary>
    private bool _billingSupported = false;
    /// <summary>
    /// Set on the first successful inventory reply and not reset in this class; it gates purchases
    /// in Update.
    /// </summary>
    private bool _receivedProductList = false;
    /// <summary>
    /// Keeps IABRequestProductsData from issuing overlapping inventory queries.
    /// </summary>
    private bool _waitingProductList = false;

    #endregion

    #region IAP

    void AwakeInternal() {
        // Handlers on static plugin events; OnDestroy removes the same handlers so a destroyed
        // component is not called.
        GoogleIABManager.billingSupportedEvent += IABBillingSupported;
        GoogleIABManager.billingNotSupportedEvent += IABBillingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent += IABQueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent += IABQueryInventoryFailed;
        GoogleIABManager.purchaseSucceededEvent += IABPurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent += IABPurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent += IABConsumePurchaseSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent += IABConsumePurchaseFailed;
    }

    void OnDestroy() {
        GoogleIABManager.billingSupportedEvent -= IABBillingSupported;
        GoogleIABManager.billingNotSupportedEvent -= IABBillingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent -= IABQueryInventorySucceeded;
        GoogleIABManager.queryInventoryFailedEvent -= IABQueryInventoryFailed;
        GoogleIABManager.purchaseSucceededEvent -= IABPurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent -= IABPurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent -= IABConsumePurchaseSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent -= IABConsumePurchaseFailed;
    }

    void IABBillingSupported() {
        _billingSupported = true;
    }

    void IABBillingNotSupported(string error) {
        _billingSupported = false;
    }

    void InitInternal() {
        // The public key goes to the plugin's init before the first inventory query.
        GoogleIAB.init(_androidPublicKey);
        IABRequestProductsData();
    }

    void RestorePurchasesInternal() {
        IABRequestProductsData();
    }

    void Update() {
        if (_response == null)
            return;

        // Before the request, no network gives ErrorConnectionDisabled and unsupported billing
        // gives Disabled; otherwise it waits for the product list, re-requesting it (a no-op while
        // a query is outstanding) and timing out after 20 seconds.
        if (!_response.Requested) {
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                InvokeResponse(BuyResult.ErrorConnectionDisabled);
            }
            else if (!_billingSupported) {
                InvokeResponse(BuyResult.Disabled);
            }
            else {
                if (_receivedProductList) {
                    _response.Requested = true;

                    // Consumables are bought straight away; non-consumables first query inventory
                    // for their id, and IABQueryInventorySucceeded decides whether they are
                    // already owned or must be bought.
                    if (_response.Transaction.Id.Consumable)
                    {
                        GoogleIAB.purchaseProduct(_response.Transaction.ProductId, ConsumablePayload);
                    }
                    else
                    {
                        GoogleIAB.queryInventory(new[] { _response.Transaction.ProductId });
                    }
                    
                }
                else {
                    IABRequestProductsData();
                    _response.Time += Time.deltaTime;
                    if (_response.Time > Timeout) {
                        InvokeResponse(BuyResult.Timeout);
                    }
                }
            }
        }
        else {
            // After the request, the same timeout covers the store reply; a reply arriving later
            // finds no pending response, and InvokeResponse does nothing.
            _response.Time += Time.deltaTime;
            if (_response.Time > Timeout) {
                InvokeResponse(BuyResult.Timeout);
            }
        }
    }

    Transaction CreateTransaction(GooglePurchase purchase)
    {
        Transaction result = new Transaction();
        // The product id must belong to an Id passed to Init, since the quantity is read from the
        // Id found here.
        result.Id = FindId(purchase.productId);
        result.Quantity = result.Id.ExtractQuantity(purchase.productId);
        return result;
    }

    void IABQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
        _purchases = purchases;

        // Product infos are built only on the first successful reply; later replies for owned
        // checks or restores leave the list unchanged.
        if (!_receivedProductList)
        {
            _productInfos.Clear();
            foreach (var sku in skus)
            {
                var pinfo = new ProductInfo(sku.productId, sku.title, sku.description, sku.price, sku.price, string.Empty);

                _productInfos.Add(pinfo);

                if (ProductInfoReceived != null)
                {
                    // The event receives a null Id when a sku matches none of the configured ids.
                    var id = FindId(sku.productId);
                    ProductInfoReceived(id, pinfo);
                }
            }

            _receivedProductList = true;
            _waitingProductList = false;

            if (ProductListReceived != null)
                ProductListReceived();
        }
        
        // For a pending non-consumable, equal purchase and sku counts are taken as already owned:
        // the matching purchase succeeds without a new payment, and if none matches the response
        // waits for the timeout. Otherwise a purchase starts with the non-consumable payload.
        if (_response != null && !_response.Transaction.Id.Consumable)
        {
            if (purchases.Count == skus.Count)
            {
                var purchase = purchases.Find(p => _response.Transaction.ProductId == p.productId);
                if (purchase != null)
                {
                    if (TransactionSucceeded != null)
                    {
                        TransactionSucceeded(CreateTransaction(purchase));
                    }

                    InvokeResponse(BuyResult.Succeeded);
                }
            }
            else
            {
                GoogleIAB.purchaseProduct(_response.Transaction.ProductId, NonConsumablePayload);
            }
        }

        // Any owned purchase tagged with the consumable payload is consumed, so an interrupted
        // consumable purchase is finished and reported through IABConsumePurchaseSucceeded.
        foreach (var p in purchases)
        {
            if (p.developerPayload != ConsumablePayload)
                continue;
            GoogleIAB.consumeProduct(p.productId);
        }

        // Each purchase tagged with the non-consumable payload is counted and raises
        // TransactionSucceeded; two such purchases give the callback (true, 2).
        if (_restorePurchasesCallback != null)
        {
            foreach (var p in purchases)
            {
                if (p.developerPayload != NonConsumablePayload)
                    continue;

                ++_numberOfRestoredPurchases;

                if (TransactionSucceeded != null)
                {
                    TransactionSucceeded(CreateTransaction(p));
                }

            }
            InvokeRestorePurchasesCallback(true);
        }
    }

    /// <summary>
    /// Ends a restore with false, clears the query guard so Update can request again, and fails any
    /// pending buy with Error.
    /// </summary>
    void IABQueryInventoryFailed(string error) {
        InvokeRestorePurchasesCallback(false);
        _waitingProductList = false;
        InvokeResponse(BuyResult.Error);
    }

    void IABPurchaseSucceeded(GooglePurchase purchase) {
        // Non-consumable purchases finish here; consumables are consumed first and complete in
        // IABConsumePurchaseSucceeded.
        if (purchase.developerPayload == NonConsumablePayload)
        {
            if (TransactionSucceeded != null)
            {
                TransactionSucceeded(CreateTransaction(purchase));
            }
            InvokeResponse(BuyResult.Succeeded);
        }
        else 
        {
            GoogleIAB.consumeProduct(purchase.productId);
        }
    }

    void IABPurchaseFailed(string error, int response) {
        bool cancelled = false;
        if (!string.IsNullOrEmpty(error))
        {
            // Only these two markers in the error text count as a user cancellation; any other
            // failure, or an empty message, reports Error.
            cancelled = error.Contains("-1005") || error.Contains("User cancelled");
        }
        InvokeResponse(cancelled ? BuyResult.Cancelled : BuyResult.Error);
    }

    void IABConsumePurchaseSucceeded(GooglePurchase purchase) {
        // Also runs for leftover consumables found by an inventory query; if no buy is pending,
        // InvokeResponse does nothing.
        if (TransactionSucceeded != null)
        {
            TransactionSucceeded(CreateTransaction(purchase));
        }

        InvokeResponse(BuyResult.Succeeded);
    }

    void IABConsumePurchaseFailed(string error) {
        InvokeResponse(BuyResult.Error);
    }

    void IABRequestProductsData() {
        // Queries every configured id for this platform; the success or failure handler clears the
        // flag, so at most one query is outstanding.
        if (_waitingProductList) return;
        GoogleIAB.queryInventory(GetProductsIds().ToArray());
        _waitingProductList = true;
    }
    #endregion
}
