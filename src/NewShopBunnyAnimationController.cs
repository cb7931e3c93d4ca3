/*
 * Drives the popup for a newly won bunny. A premium reveal animates the bunny's sprite; a gachapon
 * result shows only the name. Each show method first calls Reset, which hides every overlay and
 * button, and then turns on just what that case needs. The premium path waits for the intro clip
 * before showing its buttons. Sharing hides the buttons and top UI, captures the screen, shares
 * the image, grants carrots and then restores the buttons. Hide plays the outro and Disable
 * deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewShopBunnyAnimationController : MonoBehaviour
{
    #region Instance variables
    public Animator animator;
    [Header("Bunny Animation")]
    public GameObject bunnyAnimation;
    public Image bunnySprite;
    public AnimationClip newBunnyAnimationIntroClip;

    [Header("UI Overlay")]
    public Animator uiOverlay;
    public Text bunnyNameText;

    public Animator shareOverlay;
    public GameObject gachaponTryButton;
    public GameObject premiumOkButton;
    public GameObject shareButton;
    public AnimationClip shareOverlayShowClip;
    #endregion

    #region "Interface" functions, called by BunniesUI
    /// <summary>
    /// The object is activated last, so coroutines can start on it right after Reset.
    /// </summary>
    public void Reset()
    {
        ResetTriggers();
        bunnyAnimation.SetActive(false);
        uiOverlay.gameObject.SetActive(false);
        shareOverlay.gameObject.SetActive(false);
        gachaponTryButton.SetActive(false);
        premiumOkButton.SetActive(false);
        shareButton.SetActive(false);
        gameObject.SetActive(true);
    }

    private void SetBunny(string name, Sprite sprite = null)
    {
        // Only premium unlocks pass a sprite; gachapon results leave the bunny animation hidden
        // and show just the name.
        if (sprite != null)
        {
            // -- Premium gachapon unlocks -- //
            bunnyAnimation.SetActive(true);
            bunnySprite.sprite = sprite;
        }

        bunnyNameText.text = name;
    }

    public void ShowPremiumBunny(string name, Sprite sprite = null)
    {
        Reset();
        SetBunny(name, sprite);
        animator.SetTrigger("Intro");
        StartCoroutine(ShowPremiumUIOverlayed_Coroutine());
    }

    private IEnumerator ShowPremiumUIOverlayed_Coroutine()
    {
        // Waiting for the intro clip's length brings the buttons up only after the reveal has
        // played.
        yield return new WaitForSeconds(newBunnyAnimationIntroClip.length);
        ShowPremiumUIOverlay();
    }

    private void ShowPremiumUIOverlay()
    {
        premiumOkButton.SetActive(true);
        shareButton.SetActive(true);
        uiOverlay.transform.localScale = 10f * Vector3.one;
        uiOverlay.gameObject.SetActive(true);
        uiOverlay.SetTrigger("Show");
    }

    public void ShowGachaponUIOverlay(string name)
    {
        Reset();
        SetBunny(name);
        gachaponTryButton.SetActive(true);
        shareButton.SetActive(true);
        uiOverlay.transform.localScale = 10f * Vector3.one;
        uiOverlay.gameObject.SetActive(true);
        uiOverlay.SetTrigger("Show");
    }
    #endregion

    #region User UI input
    public void OnPremiumOkClick()
    {
        UIManager.Instance.bunniesUI.UnhideTopUI();
        UIManager.Instance.bunniesUI.HidePopup();
    }

    public void OnShareClick()
    {
        // Hides the share button at once, so it cannot be tapped again while a capture is running.
        shareButton.gameObject.SetActive(false);
        shareOverlay.gameObject.SetActive(true);
        shareOverlay.SetTrigger("Show");
        StartCoroutine(TakeAndShareSnapshot(shareOverlayShowClip.length));
    }

    private IEnumerator TakeAndShareSnapshot(float delay = 0f)
    {
        var screenshotName = "FatBunny.png";
        var screenShotPath = System.IO.Path.Combine(Application.persistentDataPath, screenshotName);

        if (System.IO.File.Exists(screenShotPath))
        {
            System.IO.File.Delete(screenShotPath);
        }

        // Records which action button was showing, since each popup type shows only one of them,
        // so the same one comes back after the capture.
        var isPremiumOkButtonEnabled = premiumOkButton.gameObject.activeSelf;
        var isGachaponTryButtonEnabled = gachaponTryButton.gameObject.activeSelf;
        premiumOkButton.gameObject.SetActive(false);
        gachaponTryButton.gameObject.SetActive(false);
        UIManager.Instance.bunniesUI.HideTopUI();

        // Waits for the share overlay's show clip plus 0.1 s before capturing; a 0.5 s clip gives
        // 0.6 s.
        yield return new WaitForSeconds(delay + 0.1f);
        ScreenCapture.CaptureScreenshot(screenshotName);

        {
            int tries = 100;
            // Polls in real time every 0.05 s for up to 100 tries, about 5 s, for the
            // asynchronously written capture.
            while (!System.IO.File.Exists(screenShotPath) && tries > 0)
            {
                yield return new WaitForSecondsRealtime(0.05f);
                tries--;
            }
        }

        // Carrots are granted only when the capture file exists: 100 are added 0.1 s after the
        // share call, and then the carrot text is refreshed.
        if (System.IO.File.Exists(screenShotPath))
        {
            NativeShare.Share(string.Empty, screenShotPath, string.Empty, string.Empty, "image/png", true, string.Empty);
            yield return new WaitForSeconds(0.1f);
            PlayerDataManager.Instance.Carrots += 100;
            UIManager.Instance.bunniesUI.UpdateCarrotsText(true);
        }


        shareOverlay.SetTrigger("Hide");
        premiumOkButton.gameObject.SetActive(isPremiumOkButtonEnabled);
        gachaponTryButton.gameObject.SetActive(isGachaponTryButtonEnabled);

        // The overlay stays active for another delay plus 0.1 s so its Hide animation can play
        // before it is switched off.
        yield return new WaitForSeconds(delay + 0.1f);
        shareOverlay.gameObject.SetActive(false);
    }
    #endregion

    #region Outros

    public void Hide()
    {
        ResetTriggers();
        animator.SetTrigger("Outro");
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    private void ResetTriggers()
    {
        // The first Reset can run while the object is still inactive, because Reset activates it
        // only at the end; the triggers are skipped in that case.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        animator.ResetTrigger("Idle");
        animator.ResetTrigger("Intro");
        animator.ResetTrigger("Outro");
    }


    #endregion
}
