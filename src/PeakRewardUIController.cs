/*
 * Runs the peak reward screen: it shows the unlocked bunny's name and, on share, captures the
 * screen with the logos visible, previews the capture in a popup and passes the file to the share
 * call. Only the first instance survives and persists across scenes; later ones destroy
 * themselves. Show registers the screen as UIManager's ActiveUI, and Hide clears that only if this
 * screen is still the active one. Sharing pauses the game and tells the camera; OnSharePopupHidden
 * undoes both and closes the popup.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class PeakRewardUIController : MonoBehaviour, IUIController {

    // -- INSTANCE MEMBERS -- //
    public static PeakRewardUIController Instance;

    public RectTransform inputBlocker;
    public Text bunnyNameText;
    [SerializeField]
    private GameObject[] logos;
    [SerializeField]
    private Button shareButton;
    [SerializeField]
    private Image screenshotImage;
    [SerializeField]
    private GameObject screenshotPopup;

    private Animator animator;

    /// <summary>
    /// Share clicks are ignored until ShowShareButton runs. Show and HideShareButton set this back
    /// to true, so after Show the button is visible but does nothing.
    /// </summary>
    private bool ignoreShareButton = true;


    // -- INTERFACE -- //
    [HideInInspector]
    public string Name {
        get {
            return this.gameObject.name;
        }
    }


    // -- EVENT FUNCTIONS -- //
    private void Awake() {
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
            // Returning here keeps the destroyed duplicate from caching components.
            return;
        }
        CacheComponents();
    }


    // -- INIT HELPERS -- //
    private void CacheComponents() {
        animator = GetComponent<Animator>();
    }


    // -- INSTANCE FUNCTIONS -- //
    public void SetBunnyName(string bunnyName) {
        bunnyNameText.text = bunnyName;
    }

    public void Show() {
        UIManager.Instance.ActiveUI = this;
        this.gameObject.SetActive(true);

        animator.SetTrigger("Show");

        ignoreShareButton = true;
        shareButton.gameObject.SetActive(true);
    }

    public void Hide(bool immediately = false) {
        // ActiveUI is matched by GameObject name. It is released even when this screen is already
        // inactive.
        if (UIManager.Instance.ActiveUI != null  && UIManager.Instance.ActiveUI.Name == this.Name) {
            UIManager.Instance.ActiveUI = null;
        }

        if (!this.gameObject.activeSelf) {
            return;
        }

        if (immediately) {
            Disable();
        } else {
            ResetTriggers();
            animator.SetTrigger("Hide");
        }
    }

    public void OnShareButtonClick() {
        if (!ignoreShareButton) {
            CameraController.Instance.OnSharePopupActive();
            GameManager.Instance.Pause(true);
            StartCoroutine(TakeAndShareSnapshot());
        }
    }

    private IEnumerator TakeAndShareSnapshot() {
        var screenshotName = "FatBunny.png";
        var screenShotPath = Path.Combine(Application.persistentDataPath, screenshotName);

        if (File.Exists(screenShotPath)) {
            File.Delete(screenShotPath);
        }

        // The logos are turned on only for the capture and off again after polling, so they appear
        // in the saved image but are not left on screen.
        foreach (var logo in logos) {
            logo.SetActive(true);
        }

        shareButton.gameObject.SetActive(false);

        // Realtime waits do not depend on Time.timeScale, so the capture goes ahead after the
        // Pause(true) call.
        yield return new WaitForSecondsRealtime(0.1f);
        ScreenCapture.CaptureScreenshot(screenshotName);

        {
            int tries = 100;
            while (!File.Exists(screenShotPath) && tries > 0) {
                yield return new WaitForSecondsRealtime(0.05f);
                tries--;
            }
        }

        foreach (var logo in logos) {
            logo.SetActive(false);
        }

        // If nothing was written within about 5 s (100 × 0.05 s), the pause and camera state are
        // undone and nothing is shared.
        if (!File.Exists(screenShotPath)) {
            OnSharePopupHidden();
            yield break;
        }

        byte[] bytes = File.ReadAllBytes(screenShotPath);
        // LoadImage resizes the texture to the PNG's own size. The sprite rect assumes the capture
        // matches the current screen size.
        Texture2D texture = new Texture2D(73, 73);
        texture.LoadImage(bytes);
        var sprite = Sprite.Create(texture, new Rect(0f, 0f, Screen.width, Screen.height), Vector2.one*0.5f);
        screenshotImage.sprite = sprite;

        ShowSharePopup();

        NativeShare.Share(string.Empty, screenShotPath, string.Empty, string.Empty, "image/png", true, string.Empty);
    }

    public void OnSharePopupHidden() {
        CameraController.Instance.OnSharePopupInactive();
        GameManager.Instance.Pause(false);
        screenshotPopup.SetActive(false);
    }

    private void ShowSharePopup() {
        screenshotPopup.SetActive(true);
        animator.SetTrigger("ShowSharePopup");
    }

    public void HideSharePopup() {
        Debug.Log("HIDE SHARE POPUP");
        animator.SetTrigger("HideSharePopup");
    }

    public void ShowShareButton() {
        ignoreShareButton = false;
        animator.SetTrigger("ShowShareButton");
    }

    public void HideShareButton() {
        ignoreShareButton = true;
        animator.SetTrigger("HideShareButton");
    }

    public void OnBackClick() {

    }

    public void EnableInput() {
        inputBlocker.gameObject.SetActive(false);
    }

    public void DisableInput() {
        inputBlocker.gameObject.SetActive(true);
    }

    public void Disable() {
        this.gameObject.SetActive(false);
    }

    private void ResetTriggers() {
        if (!this.gameObject.activeInHierarchy) {
            return;
        }

        animator.ResetTrigger("Idle");
        animator.ResetTrigger("Show");
        animator.ResetTrigger("Hide");
    }
}
