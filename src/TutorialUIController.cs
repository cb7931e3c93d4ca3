/*
 * Shows the overlay as UIManager's active screen and hides it through Show and Hide animator
 * triggers; an input blocker object covers the overlay while input is disabled.
 */
using UnityEngine;

/// <summary>
/// The overlay shown over the tutorial round; GameManager.OnTutorialEnded hides it.
/// </summary>
public class TutorialUIController : MonoBehaviour, IUIController
{
    public Animator animator;
    public RectTransform inputBlocker;

    [HideInInspector]
    public string Name { get { return gameObject.name; } }

    public void Show()
    {
        UIManager.Instance.ActiveUI = this;
        gameObject.SetActive(true);

        ResetTriggers();
        animator.SetTrigger("Show");
    }

    public void Hide(bool immediately = false)
    {
        // The name check releases ActiveUI only when it is this screen, so hiding the overlay
        // never clears another screen that became active.
        if (UIManager.Instance.ActiveUI != null && UIManager.Instance.ActiveUI.Name == Name)
        {
            UIManager.Instance.ActiveUI = null;
        }

        // Already disabled, there is nothing to animate.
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
    /// The tutorial round has no pause menu, so back is ignored until the tutorial ends.
    /// </summary>
    public void OnBackClick()
    {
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
        // Skipped while inactive, which is why Show activates the object before calling it.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        // Clearing both stops a pending Hide from firing right after a new Show.
        animator.ResetTrigger("Show");
        animator.ResetTrigger("Hide");
    }
}
