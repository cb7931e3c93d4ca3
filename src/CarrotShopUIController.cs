/*
 * Runs the carrot shop panel. Show makes it the UI manager's active UI, refreshes the carrot count
 * without animation, shows the no-internet popup unless purchasing looks possible, sets the
 * seasonal promo elements and plays the Show trigger. Hide releases the active slot, then either
 * deactivates the panel at once or plays Hide. A rewarded video ad mutes game audio first; its
 * callback unmutes, and a finished ad adds and saves 100 carrots before the count refreshes.
 */
using UnityEngine.UI;
using UnityEngine;
using static UnityEngine.Purchasing.IAPButton;

public class CarrotShopUIController: MonoBehaviour, IUIController
{
	[Header("References")]
	public Animator animator;
	public Text carrotsText;
	public Animator carrotIcon;
	public GameObject videoAdDisabledButton;
	public RectTransform noInternetPopup;
	public RectTransform inputBlocker;
	public GameObject[] chineseNewYearElements;

	[HideInInspector]
	public string Name { get { return gameObject.name; } }

	public void Show()
	{
		UIManager.Instance.ActiveUI = this;
		gameObject.SetActive(true);

		UpdateCarrotsText(false);

      // Purchases count as ready only with some network reach and with both a store controller and
      // an extension provider present; any missing piece shows the popup.
      bool iapIsReady = Application.internetReachability != NetworkReachability.NotReachable &&
                        IAPButtonStoreManager.Instance.StoreController != null && IAPButtonStoreManager.Instance.ExtensionProvider != null;
		noInternetPopup.gameObject.SetActive(!iapIsReady);

		foreach(GameObject element in chineseNewYearElements)
		{
			element.SetActive(MonetizationManager.isChineseNewYearPromo);
		}

		ResetTriggers();
		animator.SetTrigger("Show");
	}

	public void Hide(bool immediately = false)
	{
		// The active slot is released even when the panel is already inactive, since this check
		// runs before the activeSelf return.
		if(UIManager.Instance.ActiveUI != null && UIManager.Instance.ActiveUI.Name == this.Name)
		{
			UIManager.Instance.ActiveUI = null;
		}

		if(!gameObject.activeSelf)
		{
			return;
		}

		if(immediately)
		{
			gameObject.SetActive(false);
		}
		else
		{
			ResetTriggers();
			animator.SetTrigger("Hide");
		}
	}

	public void OnBackClick()
	{
		if(UIManager.Instance.ActiveUI.Name == this.Name)
		{
			UIManager.Instance.ShowMainMenuUI(true);
		}
	}

	public void OnWatchVideoAdClick()
	{
		GameManager.Instance.MuteAudioForAds();
		MonetizationManager.Instance.ShowRewardedVideoAd(VideoAdCallback, MonetizationManager.RewardedAdId.FREECARROTS);
	}

	public void VideoAdCallback(MonetizationManager.AdResult result)
	{
		GameManager.Instance.UnMuteAudioForAds();
		videoAdDisabledButton.SetActive(true);

		switch(result)
		{
         case MonetizationManager.AdResult.Finished:
            PlayerDataManager.Instance.Carrots += 100;
			PlayerDataManager.Instance.SaveData();

			AnalyticsManager.Instance.CarrotsEarned(100, "unityad");
			AnalyticsManager.Instance.VideoAdWatched("carrots");
			break;
			case MonetizationManager.AdResult.Failed:
			break;
			case MonetizationManager.AdResult.Skipped:
			break;
		}

		// Only a finished ad animates the icon; failed and skipped ads just rewrite the text.
		UpdateCarrotsText(result == MonetizationManager.AdResult.Finished);
	}

	public void OnCarrotsPurchased()
	{
		UpdateCarrotsText(true);
	}

	public void UpdateCarrotsText(bool animate = true)
	{
		carrotsText.text = PlayerDataManager.Instance.Carrots.ToString();
		if(animate)
		{
			carrotIcon.SetTrigger("Animate");
		}
	}

	public void EnableInput()
	{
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
		// Triggers reset only on an active object; Show activates the object first, so its reset
		// runs whenever the parents are active.
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		animator.ResetTrigger("Idle");
		animator.ResetTrigger("Show");
		animator.ResetTrigger("Hide");
		animator.ResetTrigger("ShowPopup");
		animator.ResetTrigger("HidePopup");
	}
}
