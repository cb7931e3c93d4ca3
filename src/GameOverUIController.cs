/*
 * Runs the game-over screen. Show registers this screen as UIManager's active UI and fills in the
 * score, this run's carrots and the highscore from GameManager and PlayerDataManager. It shows or
 * hides the promotion groups from MonetizationManager flags and fires the "Show" animator trigger.
 * The carrot count that Show stores is read again by the rewarded-ad callback, which credits that
 * same amount a second time. Hide gives up the active-UI slot only when this screen holds it. An
 * overlay blocker gates input: when it is active, input is blocked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameOverUIController : MonoBehaviour, IUIController
{
	public Animator animator;
	public RectTransform inputBlocker;
	public Text scoreText;
	public Text carrotsText;
	public GameObject carrotsIcon;
	public GameObject doubleCarrotsIcon;
	public Text highscoreText;
	public Image newHighscoreImage;
	public GameObject videoAdPanel;
	public GameObject videoAdButton;
	public GameObject disabledVideoAdButton;
	public GameObject[] noPromoElements;
	public GameObject[] chineseNewYearElements;
	public GameObject[] easterElements;

	/// <summary>
	/// Set only in Show and read by WatchAdForDoubleCarrots_Callback, so the ad bonus always equals
	/// the amount shown before the ad.
	/// </summary>
	private int carrotsCollected;

	/// <summary>
	/// Hide compares ActiveUI to this screen by this name, which is the GameObject's name, not by
	/// reference.
	/// </summary>
	[HideInInspector] public string Name { get { return gameObject.name; } }

	public void Show()
	{
		UIManager.Instance.ActiveUI = this;
		gameObject.SetActive(true);

		// Update the text to display the player's score
		scoreText.text = GameManager.Instance.player.Score.ToString();

		// Calculate carrots collected in this run and display
		carrotsCollected = PlayerDataManager.Instance.Carrots - GameManager.Instance.carrotsAtRoundStart +
											 (GameManager.Instance.usedContinue ? GameManager.Instance.carrotsSpentOnContinues : 0) -
											 GameManager.Instance.carrotsPurchased - GameManager.Instance.carrotsGainedFromVideoAds;
		// The count strips out carrots not earned by playing this run. For example, 150 now minus
		// 100 at round start, plus 20 spent on a continue, minus 0 purchased and 0 from ads, gives
		// 70, shown as "+70". The spent carrots are added back only when usedContinue is true.
		carrotsText.text = "+" + carrotsCollected;
		carrotsIcon.SetActive(true);
		doubleCarrotsIcon.SetActive(false);
		// The doubling offer appears only for a positive count, so a run with zero carrots gets no
		// ad panel.
		videoAdPanel.SetActive(carrotsCollected > 0);
		// Restores the button states that an earlier ad result may have changed, because the same
		// controller is shown again on later runs.
		videoAdButton.SetActive(true);
		disabledVideoAdButton.SetActive(false);

		// Update the text to display the player's highscore
		highscoreText.text = GameManager.Instance.Highscore.ToString();

		// Show the elements that belong to the current promotion
		foreach (GameObject element in noPromoElements)
		{
			// Each flag drives its own group on its own; nothing here stops two groups from
			// showing at once.
			element.SetActive(MonetizationManager.noPromo);
		}
		foreach (GameObject element in chineseNewYearElements)
		{
			element.SetActive(MonetizationManager.isChineseNewYearPromo);
		}
		foreach (GameObject element in easterElements)
		{
			element.SetActive(MonetizationManager.isEasterPromo);
		}

		// Clears any pending triggers before "Show" so that a queued "Hide" cannot fire after it.
		// ResetTriggers does nothing if a parent object is inactive.
		ResetTriggers();
		animator.SetTrigger("Show");
	}

	public void ShowNewHighscoreImage(bool show)
	{
		// The object is activated before "Appear" is set, because the trigger goes to the animator
		// on that same object.
		if (show)
		{
			newHighscoreImage.gameObject.SetActive(true);
			newHighscoreImage.GetComponent<Animator>().SetTrigger("Appear");
		}
		else
		{
			newHighscoreImage.gameObject.SetActive(false);
		}
	}

	public void Hide(bool immediately = false)
	{
		// The slot is released by name and before the activeSelf check. A screen that is already
		// inactive still gives up the slot, and a different active screen keeps it.
		if (UIManager.Instance.ActiveUI != null && UIManager.Instance.ActiveUI.Name == Name)
		{
			UIManager.Instance.ActiveUI = null;
		}

		if (!gameObject.activeSelf)
		{
			return;
		}

		// Passing true skips the hide animation and deactivates at once.
		if (immediately)
		{
			Disable();
		}
		else
		{
			ResetTriggers();
			animator.SetTrigger("Hide");
		}
	}

	public void OnBackClick()
	{
		GameManager.Instance.ReloadLevel();
	}

	public void OnWatchAdForDoubleCarrots()
	{
		GameManager.Instance.MuteAudioForAds();
		// Audio is muted before the ad, and the callback unmutes it first, whatever the result.
		MonetizationManager.Instance.ShowRewardedVideoAd(WatchAdForDoubleCarrots_Callback, MonetizationManager.RewardedAdId.DOUBLECARROTS);
	}

	public void WatchAdForDoubleCarrots_Callback(MonetizationManager.AdResult result)
	{
		GameManager.Instance.UnMuteAudioForAds();
		switch (result)
		{
			case MonetizationManager.AdResult.Finished:
				// The run's carrots are already in PlayerDataManager, so adding carrotsCollected
				// once more doubles them. With 70 earned, 70 more are added and the text becomes
				// "+140".
				PlayerDataManager.Instance.Carrots += carrotsCollected;
				carrotsText.text = "+" + (carrotsCollected * 2);
				AnalyticsManager.Instance.VideoAdWatched("Double Carrots");
				// The panel and both buttons are hidden so the reward cannot be claimed again from
				// this screen.
				videoAdPanel.SetActive(false);
				videoAdButton.SetActive(false);
				disabledVideoAdButton.SetActive(false);
				carrotsIcon.SetActive(false);
				doubleCarrotsIcon.SetActive(true);
				break;
			// Failed and Skipped are handled the same way: the panel stays up with the disabled
			// button and the single-carrot icon, and no carrots are added. Any other result leaves
			// the UI unchanged.
			case MonetizationManager.AdResult.Failed:
				videoAdButton.SetActive(false);
				disabledVideoAdButton.SetActive(true);
				carrotsIcon.SetActive(true);
				doubleCarrotsIcon.SetActive(false);
				break;
			case MonetizationManager.AdResult.Skipped:
				videoAdButton.SetActive(false);
				disabledVideoAdButton.SetActive(true);
				carrotsIcon.SetActive(true);
				doubleCarrotsIcon.SetActive(false);
				break;
			default:
				break;
		}
	}

	public void EnableInput()
	{
		// The blocker works in reverse: hiding it enables input and showing it disables input.
		inputBlocker.gameObject.SetActive(false);
	}

	public void DisableInput()
	{
		inputBlocker.gameObject.SetActive(true);
	}

	public void Disable()
	{
		gameObject.SetActive(false);
	}

	private void ResetTriggers()
	{
		// Return out of this function if Unity is trying to reset the animator triggers on an inactive game object, since that will cause an exception.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		animator.ResetTrigger("Idle");
		animator.ResetTrigger("Show");
		animator.ResetTrigger("Hide");
	}

	public void OnBingoButtonClicked()
	{
		UIManager.Instance.ShowBingoUI(true);
	}
}
