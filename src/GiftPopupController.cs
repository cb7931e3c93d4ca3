/*
 * Drives the gift popup. Reset hides the doubled indicator, shows the enabled video-ad button and
 * sets the box to idle. AnimateGiftBox opens the box and, if asked, activates the indicator before
 * firing its "Show" trigger.
 */
using UnityEngine;

public class GiftPopupController : MonoBehaviour 
{
	public GameObject videoAdButton;
	public GameObject disabledVideoAdButton;
	public Animator giftBox;
	public Animator doubledIndicator;

	public void Reset()
	{
		doubledIndicator.SetTrigger("Hide");
		doubledIndicator.gameObject.SetActive(false);
		videoAdButton.SetActive(true);
		disabledVideoAdButton.SetActive(false);
		giftBox.SetTrigger("Idle");
	}

	public void AnimateGiftBox(bool showDoubledIndicator)
	{
		giftBox.SetTrigger("Open");

		if (showDoubledIndicator)
		{
			doubledIndicator.gameObject.SetActive(true);
			doubledIndicator.SetTrigger("Show");
		}
	}
}
