/*
 * Drives the dispenser animator through three triggers, and forwards DropBall and BlockInput to
 * the linked GachaponController, using the bunny that controller picked.
 */
using UnityEngine;

public class GachaDispenserController : MonoBehaviour
{
    // Exposed
    public GachaponController gachapon;
    public Animator animator;

    public void Reset()
    {
        // Inactive objects are skipped, and their trigger state is left as it is.
        if (!gameObject.activeInHierarchy) { return; }
        animator.ResetTrigger("Idle");
        animator.ResetTrigger("Animate");
        animator.ResetTrigger("Hide");
    }

    public void Animate()
    {
        animator.SetTrigger("Animate");
    }

    public void Hide()
    {
        animator.SetTrigger("Hide");
    }

    public void DropBall()
    {
        gachapon.ball.Animate(gachapon.bunny.sprite);
    }

    public void BlockInput()
    {
        gachapon.OnBlockInput();
    }
}
