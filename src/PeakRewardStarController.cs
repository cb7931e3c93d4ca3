/*
 * Controls a reward star built from two animated children, found by index: child 0 is the opaque
 * star and child 1 the transparent one, so the child order matters. Awake slows the transparent
 * star's rotation to 0.67 of its rate, and Hide fires the same trigger on both children.
 */
using UnityEngine;

public class PeakRewardStarController : MonoBehaviour {

    // -- INSTANCE MEMBERS -- //
    private Animator opaqueStarAnimator;
    private Animator transparentStarAnimator;

    private Transform transform;


    // -- EVENT FUNCTIONS -- //
    private void Awake() {
        CacheComponents();
        SlowDownTransparentStar();
    }


    // -- INIT HELPERS -- //
    private void CacheComponents() {
        transform = GetComponent<Transform>();

        opaqueStarAnimator      = transform.GetChild(0).gameObject.GetComponent<Animator>();
        transparentStarAnimator = transform.GetChild(1).gameObject.GetComponent<Animator>();
    }

    private void SlowDownTransparentStar() {
        transparentStarAnimator.SetFloat("RotationMultiplier", 0.67f);
    }


    // -- INSTANCE FUNCTIONS -- //
    public void Hide() {
        opaqueStarAnimator.SetTrigger("Hide");
        transparentStarAnimator.SetTrigger("Hide");
    }
}
