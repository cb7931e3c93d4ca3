/*
 * Wraps Google Play Games. Awake claims the singleton slot if it is empty, keeps the object across
 * scene loads, then configures and activates PlayGamesPlatform. Start then tries a silent sign-in
 * if the player is not authenticated. Leaderboard and achievement screens, score posts and
 * achievement reports are issued only while IsSignedIn and are otherwise dropped without notice.
 * Achievements are reported at 100 percent, and only for ids in the Achievements list.
 */
using System;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

public class GooglePlayGamesManager : MonoBehaviour
{
	public bool IsSignedIn
	{
		get
		{
			// Asks the platform on every read; no sign-in state is cached here.
			return PlayGamesPlatform.Instance.IsAuthenticated();
		}
	}

	// Singleton fields
	private static GooglePlayGamesManager _instance;
	public static GooglePlayGamesManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = GameObject.Find(typeof(GooglePlayGamesManager).Name);
				if (go != null)
				{
					_instance = go.GetComponent<GooglePlayGamesManager>();
				}
			}
			return _instance;
		}
		private set
		{
			_instance = value;
		}
	}

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}

		DontDestroyOnLoad(this);

		// Runs in Awake so the platform is activated before Start or any other caller uses
		// PlayGamesPlatform.Instance.
		Initialize();
	}

	private void Start()
	{
		if (!Instance.IsSignedIn)
		{
			// The silent attempt passes a null callback, which SignIn replaces with
			// SignInCallback, and that method does nothing.
			Instance.SignIn(null, true);
		}
	}

	public void Initialize()
	{
		PlayGamesClientConfiguration playGamesConfig = new PlayGamesClientConfiguration.Builder().Build();

		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.InitializeInstance(playGamesConfig);
		PlayGamesPlatform.Activate();
	}

	public void SignIn(Action<bool> callback = null, bool isSilent = false)
	{
		if (callback == null)
		{
			callback = SignInCallback;
		}

		PlayGamesPlatform.Instance.Authenticate(callback, isSilent);
	}

	public void SignOut(Action<bool> callback = null)
	{
		// Calls the callback with false right after requesting sign-out, without waiting on the
		// platform.
		PlayGamesPlatform.Instance.SignOut();

		if (callback != null)
		{
			callback(false);
		}
	}

	public void SignInCallback(bool success)
	{
	}

	public void ShowLeaderboards()
	{
		if (IsSignedIn)
		{
			PlayGamesPlatform.Instance.ShowLeaderboardUI();
		}
	}

	public void PostToLeaderboard(int myScore, string leaderboardId)
	{
		if (IsSignedIn)
		{
			// The report result is ignored, so a failed post is not retried.
			PlayGamesPlatform.Instance.ReportScore(myScore, leaderboardId, (bool success) => { });
		}
	}

	#region Achievements

	public void ShowAchievements()
	{
		if (IsSignedIn)
		{
			PlayGamesPlatform.Instance.ShowAchievementsUI();
		}
	}

	public void TriggerAchievement(string achievementId)
	{
		if (!IsSignedIn)
		{
			return;
		}

		// Any id not in this list is never reported, even while signed in.
		if (achievementId == Achievements.FirstMountainBunny ||
			achievementId == Achievements.UseTrajectory ||
			achievementId == Achievements.UseHeadtstart ||
			achievementId == Achievements.Hops_100 ||
			achievementId == Achievements.Hops_1000 ||
			achievementId == Achievements.Hops_10000 ||
			achievementId == Achievements.Bingo ||
			achievementId == Achievements.Gachapon ||
			achievementId == Achievements.Carrots_500 ||
			achievementId == Achievements.Carrots_5000 ||
			achievementId == Achievements.Carrots_50000 ||
			achievementId == Achievements.AllTheBunnies)
		{
			PlayGamesPlatform.Instance.ReportProgress(achievementId, 100.0f, (bool success) => { });
		}
	}

	/// <summary>
	/// Ids are compared with == on strings, so any string with the same text as a listed one passes
	/// the filter.
	/// </summary>
	public class Achievements
	{
		// Constants
		public static readonly string FirstMountainBunny = "ACHIEVEMENT_ID_FIRST_MOUNTAIN_BUNNY";
		public static readonly string UseTrajectory = "ACHIEVEMENT_ID_USE_TRAJECTORY";
		public static readonly string UseHeadtstart = "ACHIEVEMENT_ID_USE_HEADSTART";
		public static readonly string Hops_100 = "ACHIEVEMENT_ID_HOPS_100";
		public static readonly string Hops_1000 = "ACHIEVEMENT_ID_HOPS_1000";
		public static readonly string Hops_10000 = "ACHIEVEMENT_ID_HOPS_10000";
		public static readonly string Bingo = "ACHIEVEMENT_ID_BINGO";
		public static readonly string Gachapon = "ACHIEVEMENT_ID_GACHAPON";
		public static readonly string Carrots_500 = "ACHIEVEMENT_ID_CARROTS_500";
		public static readonly string Carrots_5000 = "ACHIEVEMENT_ID_CARROTS_5000";
		public static readonly string Carrots_50000 = "ACHIEVEMENT_ID_CARROTS_50000";
		public static readonly string AllTheBunnies = "ACHIEVEMENT_ID_ALL_THE_BUNNIES";
	}

	#endregion
}
