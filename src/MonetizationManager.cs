/*
 * Handles ads and in-app purchase fulfilment as a scene-persistent singleton. Ads go through Unity
 * Ads: a rewarded request is mapped from RewardedAdId to a placement name and shown. The caller's
 * callback waits in AdCallback until UnityAdsCallback translates the SDK result into AdResult and
 * calls it. Purchases arrive as product ids, which are stripped of the bundle prefix and turned
 * into carrots, a bunny or a bundle on PlayerDataManager. The active UI is then told to refresh.
 * Static promo flags decide which promo elements the main menu shows.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonetizationManager : MonoBehaviour
{
    public enum AdsSDKs { UNITY_ADS, MOBGI, TAPDAQ };
    /// <summary>
    /// NONE, and any value not listed in ShowRewardedVideoAd, maps to no placement, and that
    /// request is dropped.
    /// </summary>
    public enum RewardedAdId { NONE, CONTINUE, FREECARROTS, GIFT, GACHAPON, TRAJECTORY, HEADSTART, DOUBLECARROTS };
    /// <summary>
    /// The SDK-independent result handed to every ad callback.
    /// </summary>
    public enum AdResult { Failed, Finished, Skipped };


    /// <summary>
    /// Filled from Application.identifier at startup. It picks the ads game id and is stripped from
    /// product ids.
    /// </summary>
    public string bundleIdentifier;



    // Unity Ads Ids
    public readonly string UNITYADS_VELVEZO_ID_ANDROID = "UNITY_ADS_GAME_ID_ANDROID";
    /// <summary>
    /// One of these constants is passed to Advertisement.Initialize, chosen in InitializeUnityAds
    /// from the bundle identifier.
    /// </summary>
    public readonly string UNITYADS_VELVEZO_ID_IOS = "UNITY_ADS_GAME_ID_IOS";
    public readonly string UNITYADS_DORSALIO_ID_IOS = "UNITY_ADS_GAME_ID_PUBLISHER_IOS";


    public static readonly System.DateTime promoStartDate = new System.DateTime(2018, 2, 3);
    public static readonly System.DateTime promoEndDate = new System.DateTime(2018, 2, 28);

    public static readonly bool isChineseNewYearPromo = false;
    public static readonly bool isEasterPromo = true;
    /// <summary>
    /// Derived from the two flags above. With Easter on, it is false.
    /// </summary>
    public static readonly bool noPromo = !isChineseNewYearPromo && !isEasterPromo; // No promotion event currently active


    public static readonly int INTERSTITIAL_AD_FREQUENCY = 5;


    /// <summary>
    /// Placement names that ShowRewardedVideoAd selects by RewardedAdId.
    /// </summary>
    public static string UNITYADS_CONTINUE = "freeResurrection";
    public static string UNITYADS_FREECARROTS = "freeCarrots";
    public static string UNITYADS_GIFT = "freeGiftBag";
    public static string UNITYADS_GACHAPON = "tryCharactersForFree";
    public static string UNITYADS_TRAJECTORY = "freeTrajectory";
    public static string UNITYADS_DOUBLECARROTS = "doubleCarrots";
    public static string UNITYADS_HEADSTART = "freeHeadstart";
    public static string UNITYADS_INTERSTITIAL = "video";



    /// <summary>
    /// The bundle identifier is lowercased before it is compared with these, so they must be
    /// lowercase to match.
    /// </summary>
    public const string VELVEZO_BUNDLE_ID = "com.velvezo.fatbunny";
    public const string DORSALIO_BUNDLE_ID = "com.dorsalio.bunny";
    public const string CALMERO_BUNDLE_ID = "com.calmero.fatbunny";


    /// <summary>
    /// A multicast delegate: each show adds to it, and UnityAdsCallback invokes and clears it.
    /// </summary>
    public System.Action<AdResult> AdCallback;


    private bool wasBootupAdShown = false;


    private static MonetizationManager _instance;
    public static MonetizationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // A lazy lookup that finds a scene object named exactly after this class. It stays
                // null if no such object or component exists.
                GameObject go = GameObject.Find(typeof(MonetizationManager).Name);
                if (go != null)
                    _instance = go.GetComponent<MonetizationManager>();
            }

            return _instance;
        }

        private set
        {
            _instance = value;
        }
    }


    private static Dictionary<string, int> abx;


    void Awake()
    {
        // Reading Instance here may already run the name lookup and find this object. Otherwise
        // this object is stored.
        if (Instance == null)
            Instance = this;

        // Keeps the manager alive across scene loads, so the ad callbacks and purchase handling
        // outlive scene changes.
        DontDestroyOnLoad(gameObject);

        bundleIdentifier = Application.identifier;
        InitializeAds();
    }

    // Use this for initialization
    void Start()
    {
        // Runs the Awake setup again only if Instance is still null by Start.
        if (Instance == null)
        {
            Instance = this;

            DontDestroyOnLoad(gameObject);

            bundleIdentifier = Application.identifier;
            InitializeAds();
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Tries to initialize the Ads
    /// Checks against previous inits to avoid initializing twice
    /// </summary>
    public void InitializeAds()
    {
        InitializeUnityAds();
    }


    public void ShowRewardedVideoAd(System.Action<AdResult> callback, RewardedAdId id = RewardedAdId.NONE)
    {
        string adId = null;

        // Every listed id sets a placement. Anything else returns at once, so the callback is
        // never invoked and the caller gets no result.
        switch (id)
        {
            case RewardedAdId.CONTINUE:
                adId = UNITYADS_CONTINUE;
                break;
            case RewardedAdId.FREECARROTS:
                adId = UNITYADS_FREECARROTS;
                break;
            case RewardedAdId.GIFT:
                adId = UNITYADS_GIFT;
                break;
            case RewardedAdId.GACHAPON:
                adId = UNITYADS_GACHAPON;
                break;
            case RewardedAdId.TRAJECTORY:
                adId = UNITYADS_TRAJECTORY;
                break;
            case RewardedAdId.HEADSTART:
                adId = UNITYADS_HEADSTART;
                break;
            case RewardedAdId.DOUBLECARROTS:
                adId = UNITYADS_DOUBLECARROTS;
                break;
            default:
                return;
        }


        ShowUnityRewardedVideo(callback, adId);
    }


    public void ShowInterstitialAd(System.Action<AdResult> callback)
    {
        // Always uses the UNITYADS_INTERSTITIAL placement.
        ShowUnityIntersitialVideo(callback);
    }




    public void ReportPauseEvent(bool pauseStatus)
    {
    }





    /// <summary>
    /// True only if UnityAds's InitializeUnityAds method was successful
    /// </summary>
    public bool IsUnityAdsInitialized { get { return UnityEngine.Advertisements.Advertisement.isInitialized; } }

    /// <summary>
    /// True only if the rewarded video ad is ready
    /// </summary>
    public bool IsUnityRewardedVideoReady { get { return UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"); } }


    public void InitializeUnityAds(bool force = false)
    {
        // An initialized SDK is skipped unless force is true.
        if (!force && IsUnityAdsInitialized)
            return;

        string gameId = string.Empty;

        // Only the two listed bundle identifiers select a game id.
        switch (bundleIdentifier.ToLower())
        {
            case VELVEZO_BUNDLE_ID:
                gameId = UNITYADS_VELVEZO_ID_ANDROID;
                break;

            case DORSALIO_BUNDLE_ID:
                gameId = UNITYADS_DORSALIO_ID_IOS;
                break;
        }

        UnityEngine.Advertisements.Advertisement.Initialize(gameId);
    }


    public void ShowUnityRewardedVideo(System.Action<AdResult> callback, string id)
    {
        // Callbacks accumulate until the next SDK result, so two shows before a result both
        // receive that single result.
        AdCallback += callback;

        UnityEngine.Advertisements.Advertisement.Show(id, new UnityEngine.Advertisements.ShowOptions() { resultCallback = UnityAdsCallback });
    }

    public void ShowUnityIntersitialVideo(System.Action<AdResult> callback)
    {
        AdCallback += callback;

        UnityEngine.Advertisements.Advertisement.Show(UNITYADS_INTERSTITIAL, new UnityEngine.Advertisements.ShowOptions() { resultCallback = UnityAdsCallback });
    }

    public void UnityAdsCallback(UnityEngine.Advertisements.ShowResult result)
    {
        // Starts as Failed, so any SDK result not listed below is reported as a failure.
        AdResult adResult = AdResult.Failed;

        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                adResult = AdResult.Finished;
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                adResult = AdResult.Failed;
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                adResult = AdResult.Skipped;
                break;
        }


        // Cleared before the call, so an ad that the callback shows keeps its own callback.
        System.Action<AdResult> callback = AdCallback;
        AdCallback = null;

        if (callback != null)
            callback(adResult);
    }

    void SampleUnityAdsCallback(UnityEngine.Advertisements.ShowResult result)
    {
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                break;
        }
    }




    //--------------------
    //    In-App Billing
    //--------------------




    /// <summary>
    /// Implements an IAP purchase fullfillment
    /// </summary>
    public void FullfillPurchase(UnityEngine.Purchasing.Product product)
    {
        // Fulfils by the product's definition id.
        FullfillPurchase(product.definition.id);
    }


    /// <summary>
    /// Implements an IAP purchase fullfillment
    /// </summary>
    public void FullfillPurchase(string productID)
    {
        // For example, an id of bundleIdentifier + ".carrotpack2" becomes "carrotpack2", which
        // grants 10000 carrots below.
        if (productID.Contains(bundleIdentifier))
        {
            productID = productID.Replace(bundleIdentifier + ".", string.Empty);
            Debug.Log("Product id after simplification: " + productID);
        }

        int carrots = 0;
        // FATBUNNY serves as "no bunny", so a product that maps to it grants no bunny.
        BunniesManager.BunnyId bunnyID = BunniesManager.BunnyId.FATBUNNY;
        string bundleId = null;

        // An unknown id leaves carrots at 0, bunnyID at FATBUNNY and bundleId null, so none of the
        // branches below runs.
        switch (productID)
        {
            // Carrot Packs
            case "carrotpack1":
                carrots = 1000;
                break;
            case "carrotpack2":
                carrots = 10000;
                break;
            case "carrotpack3":
                carrots = 100000;
                break;

            // Bunnies
            case "premiumbunny1":
                bunnyID = BunniesManager.BunnyId.GROOVYBUNNY;
                break;
            case "premiumbunny3":
                bunnyID = BunniesManager.BunnyId.CHINESEPRINCESSBUNNY;
                break;
            case "premiumbunny4":
                bunnyID = BunniesManager.BunnyId.EMPERORBUNNY;
                break;
            case "premiumbunny5":
                bunnyID = BunniesManager.BunnyId.MONEYGODBUNNY;
                break;
            case "premiumbunny6":
                bunnyID = BunniesManager.BunnyId.MONKEYKINGBUNNY;
                break;
            case "premiumbunny7":
                bunnyID = BunniesManager.BunnyId.FATSHIBA;
                break;
            case "premiumbunny8":
                bunnyID = BunniesManager.BunnyId.FATCATGIRL;
                break;
            case "premiumbunny9":
                bunnyID = BunniesManager.BunnyId.FATCATBOY;
                break;
            case "premiumbunny13":
                bunnyID = BunniesManager.BunnyId.VIKINGBUNNY;
                break;
            case "premiumbunny14":
                bunnyID = BunniesManager.BunnyId.RUSKIBUNNY;
                break;
            case "premiumbunny15":
                bunnyID = BunniesManager.BunnyId.VAMPIREBUNNY;
                break;
            case "premiumbunny16":
                bunnyID = BunniesManager.BunnyId.SUPERBUNNY;
                break;
            case "premiumbunny17":
                bunnyID = BunniesManager.BunnyId.POLICEBUNNY;
                break;
            case "premiumbunny18":
                bunnyID = BunniesManager.BunnyId.CACTUSBUNNY;
                break;
            case "premiumbunny19":
                bunnyID = BunniesManager.BunnyId.EASTERBUNNY;
                break;


            // Bundles
            case "bundle1":
                bundleId = "bundle1";
                break;
        }



        // Carrots are checked first, then a bunny, then a bundle, and only the first match is
        // granted.
        if (carrots > 0)
        {
            PlayerDataManager.Instance.Carrots += carrots;
            // Only this branch calls SaveData directly.
            PlayerDataManager.Instance.SaveData();



            AnalyticsManager.Instance.CarrotsEarned(carrots, "iap");

            // Each carrot pack maps to its own value for the purchase event, and -1 is the
            // fallback.
            int amount = -1;
            if (productID.Equals("carrotpack1"))
                amount = 99;
            else if (productID.Equals("carrotpack2"))
                amount = 699;
            else if (productID.Equals("carrotpack3"))
                amount = 4999;
            AnalyticsManager.Instance.InAppPurchase(productID, true, amount);



            if (UIManager.Instance != null)
            {
                // Only the carrot shop UI or the in-game UI is notified, and only if it is the
                // active UI.
                if (UIManager.Instance.ActiveUI.Name == UIManager.Instance.carrotShopUI.Name)
                    UIManager.Instance.carrotShopUI.OnCarrotsPurchased();
                if (UIManager.Instance.ActiveUI.Name == UIManager.Instance.inGameUI.Name)
                    UIManager.Instance.inGameUI.OnCarrotsPurchased(carrots);
                // No reaction necessary for bunny shop UI, observer continually updates UI
            }
        }
        else if (bunnyID != BunniesManager.BunnyId.FATBUNNY)
        {
            // A single bunny purchase sets ownership, and the purchase event is sent with a fixed
            // 99.
            PlayerDataManager.Instance.SetBunnyOwnership(bunnyID, true);

            // The bunny's name for analytics comes from BunniesManager, so that event is sent only
            // when a BunniesManager exists.
            if (BunniesManager.Instance != null)
                AnalyticsManager.Instance.BunnyPurchased(BunniesManager.Instance.GetBunny(bunnyID).BunnyName);



            AnalyticsManager.Instance.InAppPurchase(productID, false, 99);



            if (UIManager.Instance != null)
            {
                // Show next bunny in line - either protected if not, or new bunny name if it exists, dialog appears by bunny purchase confirmed panel
                UIManager.Instance.bunniesUI.OnPurchaseCompleted();
            }
        }
        else if (!string.IsNullOrEmpty(bundleId))
        {
            if (bundleId.Equals("bundle1"))
            {
                var easterBunnyId = BunniesManager.BunnyId.EASTERBUNNY;
                var groovyBunnyId = BunniesManager.BunnyId.GROOVYBUNNY;
                var superBunnyId = BunniesManager.BunnyId.SUPERBUNNY;

                // bundle1 grants the Easter, groovy and super bunnies together.
                PlayerDataManager.Instance.SetBunnyOwnership(easterBunnyId, true);
                PlayerDataManager.Instance.SetBunnyOwnership(groovyBunnyId, true);
                PlayerDataManager.Instance.SetBunnyOwnership(superBunnyId, true);

                if (BunniesManager.Instance != null)
                {
                    AnalyticsManager.Instance.BunnyPurchased(BunniesManager.Instance.GetBunny(easterBunnyId).BunnyName);
                    AnalyticsManager.Instance.BunnyPurchased(BunniesManager.Instance.GetBunny(groovyBunnyId).BunnyName);
                    AnalyticsManager.Instance.BunnyPurchased(BunniesManager.Instance.GetBunny(superBunnyId).BunnyName);
                }



                AnalyticsManager.Instance.InAppPurchase(productID, false, 99);


                if (UIManager.Instance != null)
                {
                    // Closes the main menu popup the bundle was bought from, refreshes the bunnies
                    // UI, and then shows it.
                    UIManager.Instance.mainMenuUI.HidePopup();

                    // Show next bunny in line - either protected if not, or new bunny name if it exists, dialog appears by bunny purchase confirmed panel
                    UIManager.Instance.bunniesUI.OnPurchaseCompleted();
                    UIManager.Instance.ShowBunniesUI(true);
                }
            }
        }
    }





    //--------------------
    //      IAP & BILLING
    //--------------------


    public void HandleFailedPurchase(UnityEngine.Purchasing.Product product, UnityEngine.Purchasing.PurchaseFailureReason reason)
    {
        // For a duplicate transaction on a non-consumable product, ownership is granted again.
        // Duplicates of consumables grant nothing.
        if (reason == UnityEngine.Purchasing.PurchaseFailureReason.DuplicateTransaction)
        {
            if (product.definition.type == UnityEngine.Purchasing.ProductType.NonConsumable)
                FullfillPurchase(product);
        }
    }



    /// <summary>
    /// Set by the OnClick previously in the shop UI to those options
    /// </summary>
    public void OnRestorePurchases()
    {
        // Make sure we are on this UI
        if (UIManager.Instance != null && UIManager.Instance.ActiveUI.Name == UIManager.Instance.settingsUI.Name)
            UIManager.Instance.settingsUI.ShowRestorePurchasesPopup();
        // The other options will affect this UI using his callback
    }
}
