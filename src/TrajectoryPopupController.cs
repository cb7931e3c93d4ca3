/*
 * Reset shows the video ad button and hides its disabled counterpart, returning the popup to its
 * enabled state.
 */
using UnityEngine;

public class TrajectoryPopupController : MonoBehaviour
{
    public GameObject videoAdButton;
    public GameObject disabledVideoAdButton;

    public void Reset()
    {
        videoAdButton.SetActive(true);
        disabledVideoAdButton.SetActive(false);
    }
}
