/*
 * Records game, currency, ad and purchase events by sending each one to up to three services:
 * Unity Analytics as a custom event with a dictionary, Firebase Analytics as a logged event with
 * parameters, and GameAnalytics as design, resource or business events. One component survives
 * scene loads and is reached through a static Instance property, which can also look the object up
 * by name. Every tracking method first checks analyticsDisabled and returns without sending
 * anything when it is set. Several methods read current totals from PlayerDataManager or
 * BunniesManager at the moment they are called, so the values sent reflect state at call time.
 */
using UnityEngine;
using UnityEngine.Analytics;

using System;
using System.Collections.Generic;

using Firebase.Analytics;
using GameAnalyticsSDK;

public class AnalyticsManager : MonoBehaviour {

	/// <summary>
	/// Set in Start from the build type; while true, every tracking method returns before building
	/// or sending any event.
	/// </summary>
	private bool analyticsDisabled;

	/// <summary>
	/// Backing field for Instance, filled either by the first Awake or by the name lookup in the
	/// getter.
	/// </summary>
	private static AnalyticsManager _instance;

	private void Awake() {
		// Only the first component to wake is stored; a later copy does not replace an instance
		// that is already set.
		if (AnalyticsManager.Instance == null) {
			AnalyticsManager.Instance = this;
		}
		// Keeps this GameObject when scenes change, so the same component can keep receiving
		// tracking calls.
		DontDestroyOnLoad(gameObject);
	}

	void Start() {
		// Debug.isDebugBuild is true in the Unity Editor and in development builds, so events are
		// sent only from release players.
		analyticsDisabled = Debug.isDebugBuild;
	}

	public static AnalyticsManager Instance {
		get {
			if (_instance == null) {
				// Finds a GameObject whose name is exactly "AnalyticsManager"; if none exists or
				// it lacks this component, Instance returns null and callers must handle that.
				GameObject go = GameObject.Find(typeof(AnalyticsManager).Name);
				if (go != null) {
					_instance = go.GetComponent<AnalyticsManager>();
				}
			}
			return _instance;
		}
		// Private so that only Awake assigns the instance from inside the class.
		private set {
			_instance = value;
		}
	}


	/********Analytic Tracking Methods*********/
	public void FirstRun() {
		if (analyticsDisabled) { return;}

		string eventName = "FirstRun";
		AnalyticsResult result;
		// Device details are sent only to Unity Analytics; GameAnalytics receives just a named
		// design event with no values.
		Dictionary<string, object> dict = new Dictionary<string, object>
		{
			{ "Platform", Application.platform },
            { "OS", SystemInfo.operatingSystem },
            { "OSFamily", SystemInfo.operatingSystemFamily },
            { "DeviceType", SystemInfo.deviceType },
            { "DeviceModel", SystemInfo.deviceModel },
		};

		result = Analytics.CustomEvent(eventName, dict);

		// GameAnalytics design event ids are colon-separated levels, here App then FirstRun.
		GameAnalytics.NewDesignEvent("App:FirstRun");
	}

	public void RoundPlayed(int score, int carrotsCollected, int roundBalance, float roundLength, 
	                        bool usedContinue, bool usedHeadStart, bool usedTrajectory,
	                        string bunny, int hops, int superHops) {
		if (analyticsDisabled) { return;}

		string eventName = "RoundPlayed";
		AnalyticsResult result;
		// Unity Analytics accepts the bool and numeric values as they are in this dictionary.
		Dictionary<string, object> dict = new Dictionary<string, object>
		{
			{"Score", score}, 
			{"CarrotsCollected", carrotsCollected}, 
			{"RoundBalance", roundBalance},
			{"Length", roundLength},
			{"UsedContinue", usedContinue},
			{"UsedHeadstart", usedHeadStart},
			{"UsedTrajectory", usedTrajectory},
			{"Bunny", bunny},
			{"Hops", hops},
			{"SuperHops", superHops}
		};

		result = Analytics.CustomEvent(eventName, dict);
		// Firebase parameters here take bools as the text "true" or "false", while numbers and
		// strings are passed directly.
		FirebaseAnalytics.LogEvent("RoundPlayed", 
		                           new Parameter("Score", score),
		                           new Parameter("CarrotsCollected", carrotsCollected),
		                           new Parameter("RoundBalance", roundBalance),
		                           new Parameter("Length", roundLength),
		                           new Parameter("UsedContinue", usedContinue ? "true" : "false"),
		                           new Parameter("UsedHeadstart", usedHeadStart ? "true" : "false"),
		                           new Parameter("UsedTrajectory", usedTrajectory ?  "true" : "false"),
		                           new Parameter("Bunny", bunny),
		                           new Parameter("Hops", hops),
		                           new Parameter("SuperHops", superHops));
		// The score is attached as the numeric value of the round-complete design event.
		GameAnalytics.NewDesignEvent("Gameplay:Round:Complete", score);
		// The bunny name becomes the last level of the event id; for example, bunny "Gray" gives
		// "Bunnies:Play:Gray".
		GameAnalytics.NewDesignEvent("Bunnies:Play:"+bunny);
	}

	public void NewHighscore(int highscore, float roundLength, bool usedContinue, int timesContinued, bool usedHeadStart, bool usedTrajectory) {
		if (analyticsDisabled) { return;}

		string eventName = "NewHighscore";
		AnalyticsResult result;
		Dictionary<string, object> dict = new Dictionary<string, object>
		{
			{"Highscore", highscore}, 
			{"Length", roundLength},
			{"UsedContinue", usedContinue},
			{"TimesContinued", timesContinued},
			{"UsedHeadstart", usedHeadStart},
			{"UsedTrajectory", usedTrajectory},
			{"RoundsPlayed", PlayerDataManager.Instance.RoundsPlayed}
		};

		result = Analytics.CustomEvent(eventName, dict);
		FirebaseAnalytics.LogEvent("NewHighscore",
		                           new Parameter ("Highscore", highscore), 
		                           new Parameter ("Length", roundLength),
		                           new Parameter ("UsedContinue", usedContinue ? "true" : "false"),
		                           new Parameter ("TimesContinued", timesContinued),
		                           new Parameter ("UsedHeadstart", usedHeadStart ? "true" : "false"),
		                           new Parameter ("UsedTrajectory", usedTrajectory ? "true" : "false"),
		                           new Parameter ("RoundsPlayed", PlayerDataManager.Instance.RoundsPlayed));

		GameAnalytics.NewDesignEvent("Gameplay:Highscore", highscore);
	}

	public void CarrotsSpent(int amount, string reason) {
		if (analyticsDisabled) { return;}

		string eventName = "CarrotsSpent";
		AnalyticsResult result;
		Dictionary<string, object> dict = new Dictionary<string, object>
		{
			{"Amount", amount},
			{"Reason", reason}
		};

		result = Analytics.CustomEvent(eventName, dict);
		FirebaseAnalytics.LogEvent("CarrotsSpent",
		                           new Parameter("Amount", amount),
		                           new Parameter("Reason", reason));
		// A second Firebase event uses the library's predefined virtual-currency names, with the
		// reason as item name and the amount as value.
		FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency,
		                           new Parameter(FirebaseAnalytics.ParameterItemName, reason),
		                           new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "Carrots"),
		                           new Parameter(FirebaseAnalytics.ParameterValue, amount));

		// The reason must not be null, since Equals is called on it; matching is exact and
		// case-sensitive, and any reason outside these four sends no GameAnalytics resource event.
		if (reason.Equals("bunny")) {
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Carrots", amount, "Purchase", "Bunny");
		} else if (reason.Equals("continue")) {
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Carrots", amount, "Round", "Continue");
		} else if (reason.Equals("trajectory")) {
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Carrots", amount, "Purchase", "Trajectory");
		} else if (reason.Equals("headstart")) {
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Carrots", amount, "Purchase", "Headstart");
		}
	}

	public void CarrotsEarned(int amount, string reason) {
		if (analyticsDisabled) { return;}

		string eventName = "CarrotsEarned";
		AnalyticsResult result;
		Dictionary<string, object> dict = new Dictionary<string, object>
		{
			{"Amount", amount},
			{"Reason", reason}
		};
		result = Analytics.CustomEvent(eventName, dict);
		FirebaseAnalytics.LogEvent("CarrotsEarned",
		                           new Parameter("Amount", amount),
		                           new Parameter("Reason", reason));

		// Each known earning reason maps to an item type and id; for example, "gift with ad" is
		// recorded as Gift/DoubledGift. Other reasons reach only Unity and Firebase.
		if (reason.Equals("unityad")) {
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "Carrots", amount, "Ad", "VideoAd");
		} else if (reason.Equals("gift")) {
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "Carrots", amount, "Gift", "NormalGift");
		} else if (reason.Equals("gift with ad")) {
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "Carrots", amount, "Gift", "DoubledGift");
		} else if (reason.Equals("iap")) {
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "Carrots", amount, "Purchase", "IAP");
		}
	}

	public void BoostPurchased(string boost) {
		if (analyticsDisabled) { return;}

		string eventName = "BoostPurchased";
		AnalyticsResult result;
		Dictionary<string, object> dict = new Dictionary<string, object> {
			{"Boost", boost},
			{"TotalCarrots", PlayerDataManager.Instance.Carrots},
			{"RoundsPlayed", PlayerDataManager.Instance.RoundsPlayed}
		};
		result = Analytics.CustomEvent(eventName, dict);
		FirebaseAnalytics.LogEvent("BoostPurchased",
		                           new Parameter("Boost", boost),
		                           new Parameter("TotalCarrots", PlayerDataManager.Instance.Carrots),
		                           new Parameter("RoundsPlayed", PlayerDataManager.Instance.RoundsPlayed));
		GameAnalytics.NewDesignEvent("Gameplay:Powerup");
	}

	public void BunnyPurchased(string bunny) {
		if (analyticsDisabled) { return;}

		string eventName = "BunnyPurchased";
		AnalyticsResult result;
		Dictionary<string, object> dict = new Dictionary<string, object> {
			{"Bunny", bunny},
			{"TotalCarrots", PlayerDataManager.Instance.Carrots},
			{"RoundsPlayed", PlayerDataManager.Instance.RoundsPlayed}
		};
		result = Analytics.CustomEvent(eventName, dict);
		FirebaseAnalytics.LogEvent("BunnyPurchased",
		                           new Parameter("Bunny", bunny),
		                           new Parameter("TotalCarrots", PlayerDataManager.Instance.Carrots),
		                           new Parameter("RoundsPlayed", PlayerDataManager.Instance.RoundsPlayed));
		// The event value is the owned-bunny count minus one; for example, owning 3 bunnies sends
		// 2.
		GameAnalytics.NewDesignEvent("Bunnies:Buy:"+bunny, BunniesManager.Instance.GetNumOwnedBunnies()-1);
	}

	public void VideoAdWatched(string reason) {
		if (analyticsDisabled) { return;}

		string eventName = "VideoAdWatched";
		AnalyticsResult result;
		Dictionary<string, object> dict = new Dictionary<string, object> {
			{"Reason", reason}, 
			{"Platform", Application.platform}
		};
		result = Analytics.CustomEvent(eventName, dict);
		// Firebase receives the platform enum converted to its name string, while the Unity
		// dictionary takes the enum value.
		FirebaseAnalytics.LogEvent("VideoAdWatched",
		                           new Parameter("Reason", reason),
		                           new Parameter("Platform", Application.platform.ToString()));

		// The reason strings differ in case ("gachapon" but "Trajectory"), so callers must pass
		// exactly these spellings or no GameAnalytics event is sent.
		if (reason.Equals("gachapon")) {
			GameAnalytics.NewDesignEvent("Ads:Watch:Gachapon");
		} else if (reason.Equals("Trajectory")) {
			GameAnalytics.NewDesignEvent("Ads:Watch:Trajectory");
		} else if (reason.Equals("Double Carrots")) {
			GameAnalytics.NewDesignEvent("Ads:Watch:DoubledCarrots");
		} else if (reason.Equals("carrots")) {
			GameAnalytics.NewDesignEvent("Ads:Watch:Carrots");
		} else if (reason.Equals("Headstart")) {
			GameAnalytics.NewDesignEvent("Ads:Watch:Headstart");
		} else if (reason.Equals("continue")) {
			GameAnalytics.NewDesignEvent("Ads:Watch:Continue");
		}
	}

	public void InAppPurchase(string product, bool isCarrotPack, int priceInCents) {
		if (analyticsDisabled) { return;}

		string eventName = "InAppPurchase";
		AnalyticsResult result;
		Dictionary<string, object> dict = new Dictionary<string, object>
		{
			{"Product", product}, 
			{"Platform", Application.platform}
		};
		result = Analytics.CustomEvent(eventName, dict);
		FirebaseAnalytics.LogEvent("InAppPurchase", new Parameter("Product", product), new Parameter("Platform", Application.platform.ToString()));

		if (isCarrotPack) {
			// priceInCents is passed as the business-event amount in USD cents, e.g. 199 for a
			// 1.99 purchase; isCarrotPack chooses between the carrot-pack and bunny item type and
			// cart.
			GameAnalytics.NewBusinessEvent("USD", priceInCents, "CarrotPack", product, "CarrotShop");
		} else {
			GameAnalytics.NewBusinessEvent("USD", priceInCents, "Bunny", product, "BunnyShop");
		}
	}
	/********End of Analytic Tracking Methods*********/
}
