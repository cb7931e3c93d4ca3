/*
 * Resets the headstart popup so the enabled ad button shows and the disabled one is hidden.
 */
using UnityEngine;

public class HeadstartPopupController : MonoBehaviour 
{
	public GameObject videoAdButton;
	public GameObject disabledVideoAdButton;

	public void Reset()
	{
		videoAdButton.SetActive(true);
		disabledVideoAdButton.SetActive(false);
	}
}
