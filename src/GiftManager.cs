/*
 * Controls a timed gift button. Awake builds a schedule of wait times in seconds, indexed by how
 * many gifts have been claimed. Start compares the time since the last claim, from
 * PlayerDataManager, with that schedule and calls SetGiftReady. When the gift is not ready,
 * SetGiftReady works out the seconds remaining and runs a single countdown coroutine. The
 * coroutine rewrites the timer text each second and switches the button to ready at zero.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GiftManager : MonoBehaviour
{
	// Singleton fields
	private static GiftManager _instance;
	/// <summary>
	/// Looks up a GameObject named "GiftManager" on first access and returns null if there is none.
	/// </summary>
	public static GiftManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = GameObject.Find(typeof(GiftManager).Name);
				if (go != null)
				{
					_instance = go.GetComponent<GiftManager>();
				}
			}
			return _instance;
		}
		private set
		{
			_instance = value;
		}
	}

	[Header("References")]
	public Button giftButton;
	public Animator readyIcon;
	public GameObject disabledIcon;
	public GameObject timer;
	public Text timerText;

	/// <summary>
	/// The index is the number of gifts claimed so far, and the last entry covers every count past
	/// the end through clamping.
	/// </summary>
	private List<float> giftBoxWaitingTimes;
	/// <summary>
	/// Holds the running countdown so a later SetGiftReady(false) can stop it; it is null when no
	/// countdown is running.
	/// </summary>
	private IEnumerator giftReadyCountdown;

	void Awake()
	{
		if (Instance == null)
		{
			// An existing instance is kept, but every GiftManager still builds its own schedule
			// below.
			Instance = this;
		}

		giftBoxWaitingTimes = new List<float>();
		giftBoxWaitingTimes.Add(0);		// 1st gift is free
		giftBoxWaitingTimes.Add(300);	// 2nd gift takes 5 mins (5 * 60 = 300)
		giftBoxWaitingTimes.Add(600);	// 3rd gift takes 10 mins (10 * 60 = 600)
		giftBoxWaitingTimes.Add(1800);	// 4th gift takes 30 mins (30 * 60 = 1800)
		giftBoxWaitingTimes.Add(3600);	// 5th gift takes 60 mins (60 * 60 = 3600)
		giftBoxWaitingTimes.Add(10800);	// All subsequent gifts take 3 hours (3 * 60 * 60 = 10800)
	}

	void Start()
	{
		bool isGiftReady = IsGiftBoxAvailable();
		SetGiftReady(isGiftReady);
	}

	public void OpenGift()
	{
		readyIcon.SetTrigger("Open");
	}

	private IEnumerator GiftReadyCountdown_Coroutine(int timeUntilReady)
	{
		TimeSpan timeRemaining = new TimeSpan(0, 0, timeUntilReady);
		TimeSpan minusOneSecond = new TimeSpan(0, 0, -1);

		// Each pass subtracts a second before showing the time, so 300 first shows "04:59" and
		// 10800 first shows "02:59:59". The hours field appears only while at least one hour
		// remains. With 0 the loop is skipped and the gift becomes ready at once.
		while (timeRemaining.TotalSeconds > 0)
		{
			timeRemaining = timeRemaining.Add(minusOneSecond);
			timerText.text = (timeRemaining.TotalHours >= 1 ? ((int)timeRemaining.TotalHours).ToString("d2") + ":" : "") + timeRemaining.Minutes.ToString("d2") + ":" + timeRemaining.Seconds.ToString("d2");
			yield return new WaitForSeconds(1);
		}

		SetGiftReady(true);
		// Cleared after SetGiftReady(true), because that branch never touches this field.
		giftReadyCountdown = null;
	}

	public void SetGiftReady(bool isReady)
	{
		if (isReady)
		{
			readyIcon.gameObject.SetActive(true);
			readyIcon.SetTrigger("Ready");
			disabledIcon.SetActive(false);
			timer.SetActive(false);
			giftButton.interactable = true;
		}
		else
		{
			giftButton.interactable = false;
			readyIcon.gameObject.SetActive(false);
			disabledIcon.SetActive(true);
			timer.SetActive(true);

			int timeUntilNextBox = CalculateTimeUntilNextBox();
			// Stops the previous countdown so that two coroutines never write the timer text at
			// the same time.
			if (giftReadyCountdown != null)
			{
				StopCoroutine(giftReadyCountdown);
			}
			giftReadyCountdown = GiftReadyCountdown_Coroutine(timeUntilNextBox);
			StartCoroutine(giftReadyCountdown);
		}
	}

	private bool IsGiftBoxAvailable()
	{
		if (DebugOptions.InfiniteGifts)
		{
			return true;
		}
		else
		{
			int numGiftBoxesClaimed = PlayerDataManager.Instance.NumberOfGiftBoxesClaimed;
			DateTime whenLastGiftBoxWasClaimed = PlayerDataManager.Instance.LastTimeGiftBoxWasClaimed;
			double totalSeconds = (DateTime.Now - whenLastGiftBoxWasClaimed).TotalSeconds;
			// The index is clamped. For example, 2 claims require 600 seconds, and 9 claims use
			// index 5, which requires 10800. DebugOptions.InfiniteGifts skips the check.
			if (totalSeconds >= giftBoxWaitingTimes[Mathf.Clamp(numGiftBoxesClaimed, 0, giftBoxWaitingTimes.Count - 1)])
			{
				return true;
			}
		}

		return false;
	}

	private int CalculateTimeUntilNextBox()
	{
		int numGiftBoxesClaimed = PlayerDataManager.Instance.NumberOfGiftBoxesClaimed;
		DateTime whenLastGiftBoxWasClaimed = PlayerDataManager.Instance.LastTimeGiftBoxWasClaimed;
		float waitTimeRequired = giftBoxWaitingTimes[Mathf.Clamp(numGiftBoxesClaimed, 0, giftBoxWaitingTimes.Count - 1)];
		double waitTimeThusFar = (DateTime.Now - whenLastGiftBoxWasClaimed).TotalSeconds;
		double waitTimeRemaining = waitTimeRequired - waitTimeThusFar;
		// A negative remainder, from waiting longer than required, clamps to 0. Fractional seconds
		// are truncated by the int cast.
		return (int)Mathf.Clamp((float)waitTimeRemaining, 0, float.MaxValue);
	}
}
