using System.Collections;
using UnityEngine;

/// <summary>
/// Screen for Play Games sign-in, achievements, leaderboards and sign-out.
/// </summary>
public class GooglePlayGamesUIController : MonoBehaviour, IUIController
{
	public Animator animator;
	public RectTransform signingInUI;
	public RectTransform inputBlocker;

	[HideInInspector] public string Name { get { return gameObject.name; } }

	public void Show()
	{
		UIManager.Instance.ActiveUI = this;
		gameObject.SetActive(true);

		if (!GooglePlayGamesManager.Instance.IsSignedIn)
		{
			signingInUI.gameObject.SetActive(true);
			StartCoroutine("SignInCoroutine");
		}
		else
		{
			signingInUI.gameObject.SetActive(false);
		}

		ResetTriggers();
		animator.SetTrigger("Show");
	}

	//For some reason, the Sign-In process fails the first time it's attempted after the start of a new session
	//So we try Sign-In repeatedly instead on our own schedule
	//Prefer this over trying lots of random stuff to get the first sign-in error to not happen in the first place
	private IEnumerator SignInCoroutine()
	{
		// Retries every 2.5 seconds while this screen is still the active UI and sign-in has not
		// succeeded; leaving the screen ends the loop.
		while (UIManager.Instance.ActiveUI.Name == UIManager.Instance.googlePlayGamesUI.Name && !GooglePlayGamesManager.Instance.IsSignedIn)
		{
			GooglePlayGamesManager.Instance.SignIn();
			yield return new WaitForSeconds(2.5f);
		}

		signingInUI.gameObject.SetActive(false);

		yield return null;
	}

	public void Hide(bool immediately = false)
	{
		if (!gameObject.activeSelf)
		{
			return;
		}

		if (immediately)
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
		// Started by string name, so it must also be stopped by the same string name.
		StopCoroutine("SignInCoroutine");
		UIManager.Instance.ShowSettingsUI(false);
	}

	public void OnAchievementsClick()
	{
		GooglePlayGamesManager.Instance.ShowAchievements();
	}

	public void OnLeaderboardsClick()
	{
		GooglePlayGamesManager.Instance.ShowLeaderboards();
	}

	public void OnSignOutClick()
	{
		GooglePlayGamesManager.Instance.SignOut();
		OnBackClick();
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
		// Stop retrying sign-in before the object is turned off.
		StopCoroutine("SignInCoroutine");
		gameObject.SetActive(false);
	}

	private void ResetTriggers()
	{
		//Return out of this function if Unity is trying to reset the animator triggers on an inactive game object, since that will cause an exception.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		animator.ResetTrigger("Idle");
		animator.ResetTrigger("Show");
		animator.ResetTrigger("Hide");
	}
}
