/*
 * Holds inspector debug switches and exposes them as static properties. Each flag property returns
 * true only in a debug build with an instance found, and Awake also clears the flags in non-debug
 * builds. The instance is found lazily by searching for a GameObject named after the class.
 */
using UnityEngine;

public class DebugOptions : MonoBehaviour
{
   [Header("Options")]
   [SerializeField] private bool disableBingo;
   [SerializeField] private bool forceNewBingoCard;
   [SerializeField] private bool easyBingo;
   [SerializeField] private bool noBingoCooldown;
   [SerializeField] private bool forceCarrotArcs;
   [SerializeField] private bool infiniteCarrots;
   [SerializeField] private bool infiniteGifts;
   [SerializeField] private bool unlockAllBunnies;
   [SerializeField] private bool iphoneX_UI;
   [SerializeField] private bool rewardedVideoAdsSucceed;
   [SerializeField] private bool forceLanguage;
   [SerializeField] private Language language;
   
   #region Debug Options Accessible via Static Properties
   /// <summary>
   /// The &amp;&amp; stops before Instance is touched when DebugOptionsReady is false, so these
   /// flags never read a missing instance.
   /// </summary>
   public static bool DisableBingo { get { return DebugOptionsReady && Instance.disableBingo; } }
   public static bool ForceNewBingoCard { get { return DebugOptionsReady && Instance.forceNewBingoCard; } }
   public static bool EasyBingo { get { return DebugOptionsReady && Instance.easyBingo; } }
   public static bool NoBingoCooldown { get { return DebugOptionsReady && Instance.noBingoCooldown; } }
   public static bool ForceCarrotArcs { get { return DebugOptionsReady && Instance.forceCarrotArcs; } }
   public static bool InfiniteCarrots { get { return DebugOptionsReady && Instance.infiniteCarrots; } }
   public static bool InfiniteGifts { get { return DebugOptionsReady && Instance.infiniteGifts; } }
   public static bool UnlockAllBunnies { get { return DebugOptionsReady && Instance.unlockAllBunnies; } }
   public static bool IphoneX_UI { get { return DebugOptionsReady && Instance.iphoneX_UI; } }
   public static bool RewardedVideoAdsSucceed { get { return DebugOptionsReady && Instance.rewardedVideoAdsSucceed; } }
   public static bool ForceLanguage { get { return DebugOptionsReady && Instance.forceLanguage; } }
   /// <summary>
   /// Language skips the ready gate and reads Instance directly, and Awake never resets it.
   /// </summary>
   public static Language Language { get { return Instance.language; } }
   public static bool isDebugBuild { get { return UnityEngine.Debug.isDebugBuild; } }
   private static bool DebugOptionsReady { get { return isDebugBuild && Instance != null; } }
   #endregion

   private static DebugOptions _instance;
   public static DebugOptions Instance
   {
      get
      {
         // The search repeats on each access until an object named DebugOptions carrying this
         // component is found; an object without it leaves the value null.
         if (_instance == null)
         {
            GameObject gameObject = GameObject.Find(typeof(DebugOptions).Name);
            if (gameObject != null)
            {
               _instance = gameObject.GetComponent<DebugOptions>();
            }
         }

         return _instance;
      }

      private set { _instance = value; }
   }

   private void Awake()
   {
      // The getter may already have found this object by name; Awake assigns itself only when
      // nothing was found.
      if (Instance == null)
      {
         Instance = this;
      }

      // Non-debug builds clear all eleven flags here, and the properties also check isDebugBuild,
      // so both layers give false.
      if(!UnityEngine.Debug.isDebugBuild)
      {
         disableBingo = false;
         forceNewBingoCard = false;
         forceCarrotArcs = false;
         noBingoCooldown = false;
         infiniteCarrots = false;
         infiniteGifts = false;
         unlockAllBunnies = false;
         easyBingo = false;
         iphoneX_UI = false;
         rewardedVideoAdsSucceed = false;
         forceLanguage = false;
      }
   }
}
