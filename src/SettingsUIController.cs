using UnityEngine;

/// <summary>
/// Settings screen: credits and Google Play Games (UIManager.ShowCreditsUI and
/// ShowGooglePlayGamesUI), restore purchases (GameManager.OnRestorePurchases, which shows the
/// restore popup here) and reset progress behind an are-you-sure popup.
/// </summary>
public class SettingsUIController : MonoBehaviour, IUIController
{
    public Animator animator;
    public RectTransform inputBlocker;
    public GameObject restorePurchasesPopup;
    public GameObject resetProgressPopup;

    private bool isPopupActive;

    [HideInInspector]
    public string Name { get { return gameObject.name; } }

    public void Show()
    {
        UIManager.Instance.ActiveUI = this;
        gameObject.SetActive(true);
        DisablePopups();

        ResetTriggers();
        animator.SetTrigger("Show");
    }

    public void Hide(bool immediately = false)
    {
        // Only releases ActiveUI if this screen still holds it.
        if (UIManager.Instance.ActiveUI != null && UIManager.Instance.ActiveUI.Name == Name)
        {
            UIManager.Instance.ActiveUI = null;
        }

        if (!gameObject.activeSelf)
        {
            return;
        }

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

    /// <summary>
    /// Called when the back button of the device is pressed: it closes a popup first, then returns
    /// to the main menu.
    /// </summary>
    public void OnBackClick()
    {
        if (isPopupActive)
        {
            HidePopup();
        }
        else
        {
            UIManager.Instance.ShowMainMenuUI(true);
        }
    }

    /// <summary>
    /// Says the restore is done; MonetizationManager calls it while this screen is in use.
    /// </summary>
    public void ShowRestorePurchasesPopup()
    {
        ShowPopup(restorePurchasesPopup);
    }

    public void ShowResetProgressPopup()
    {
        ShowPopup(resetProgressPopup);
    }

    /// <summary>
    /// The are-you-sure popup's confirmation: the saved data goes back to a new install's, and
    /// GameManager resets the rest and reloads the scene.
    /// </summary>
    public void OnResetProgressConfirm()
    {
        PlayerDataManager.Instance.ResetData();
        GameManager.Instance.OnResetPlayerData();
    }

    public void HidePopup()
    {
        ResetTriggers();
        animator.SetTrigger("HidePopup");
        isPopupActive = false;
    }

    public void DisablePopups()
    {
        restorePurchasesPopup.SetActive(false);
        resetProgressPopup.SetActive(false);
        isPopupActive = false;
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

    private void ShowPopup(GameObject popup)
    {
        DisablePopups();
        popup.SetActive(true);

        ResetTriggers();
        animator.SetTrigger("ShowPopup");
        isPopupActive = true;
    }

    private void ResetTriggers()
    {
        // Animator calls on an inactive object are skipped.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        animator.ResetTrigger("Show");
        animator.ResetTrigger("Hide");
        animator.ResetTrigger("ShowPopup");
        animator.ResetTrigger("HidePopup");
    }
}
