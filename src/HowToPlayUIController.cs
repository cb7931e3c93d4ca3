using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Manages the UI that shows the controls of the game when the player starts the game for the first time.
/// </summary>
public class HowToPlayUIController : MonoBehaviour, IUIController
{
    /* CLASS MEMBERS */
    // state
    public static HowToPlayUIController Instance;

    // references
    [Header("References")]
    public Animator animator;
    public RectTransform nextButton;
    public RectTransform okButton;
    public RectTransform inputBlocker;
    


    /* PROPERTIES */
    [HideInInspector]
    public string Name { get { return gameObject.name; } }



    /* PUBLIC METHODS */



    /* PRIVATE METHODS */
	// Use this for initialization
	void Awake()
    {
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        Localize();
    }


    /// <summary>
    /// Localize all the texts for the current language.
    /// </summary>
    private void Localize()
    {
    }


    /// <summary>
    /// Show this UI Controller.
    /// </summary>
    public void Show()
    {
        // Registering as the active UI first lets the UI manager route the device back button to
        // this controller.
        UIManager.Instance.ActiveUI = this;

        gameObject.SetActive(true);
        // Every show starts on the first page, so only the next button is offered until the second
        // page is reached.
        nextButton.gameObject.SetActive(true);
        okButton.gameObject.SetActive(false);

        // Stale triggers are cleared so a queued transition cannot fire after the Show animation
        // starts.
        ResetTriggers();
        animator.SetTrigger("Show");
    }


    /// <summary>
    /// Hide this UI Controller.
    /// </summary>
    public void Hide(bool immediately = false)
    {
        // deactivate reference in UI Manager
        if (UIManager.Instance.ActiveUI != null && UIManager.Instance.ActiveUI.Name == Name)
            UIManager.Instance.ActiveUI = null;

        // already inactive
        if (!gameObject.activeSelf)
            return;
        
        // The immediate path skips the Hide animation and deactivates at once; otherwise the
        // animation is expected to end by calling Disable.
        if (immediately)
            Disable();
        else
        {
            ResetTriggers();
            animator.SetTrigger("Hide");
        }
    }


    /// <summary>
    /// Called when the back button on the device is pressed.
    /// </summary>
    public void OnBackClick()
    {
        // Back acts like OK, so pressing back leaves the tutorial and starts the round rather than
        // just closing it.
        OnOkClick();
    }


    /// <summary>
    /// Change to the next page with the controls.
    /// </summary>
    public void OnNextClick()
    {
        ResetTriggers();
        animator.SetTrigger("Next");

        // The OK button only appears on the last page, so the round cannot start before the second
        // page has been shown.
        nextButton.gameObject.SetActive(false);
        okButton.gameObject.SetActive(true);
    }


    /// <summary>
    /// Change to the previous page with the controls.
    /// </summary>
    public void OnPreviousClick()
    {
        ResetTriggers();
        animator.SetTrigger("Previous");

        // Back on the first page, the next button is offered again in place of OK.
        nextButton.gameObject.SetActive(true);
        okButton.gameObject.SetActive(false);
    }



    /// <summary>
    /// Hide the controls and play the first round of the game.
    /// </summary>
    public void OnOkClick()
    {
        // Hide runs before Play so the tutorial is no longer the active UI when the round begins.
        Hide();
        GameManager.Instance.Play(false);
    }


    /// <summary>
    /// Enable input for ui's animations.
    /// </summary>
    public void EnableInput()
    {
        inputBlocker.gameObject.SetActive(false);
    }


    /// <summary>
    /// Disable input for ui's animations.
    /// </summary>
    public void DisableInput()
    {
        inputBlocker.gameObject.SetActive(true);
    }

    
    /// <summary>
    /// Disable UI.
    /// </summary>
    public void Disable()
    {
        gameObject.SetActive(false);
    }


    private void ResetTriggers()
    {
        // The Animator is only touched while the object is active in the hierarchy, so resetting
        // triggers on a hidden controller is skipped.
        if (!gameObject.activeInHierarchy)
            return;
        
        animator.ResetTrigger("Idle");
        animator.ResetTrigger("Show");
        animator.ResetTrigger("Hide");
        animator.ResetTrigger("Next");
        animator.ResetTrigger("Previous");
    }
}
