/*
 * Shows one mountain's marker: a label with the mountain's one-based number, and a flag on a pole
 * that an Animator pops up. Components are cached in Awake, so PositionAt and the flag methods
 * need Awake to have run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class MountainSign : MonoBehaviour {

    // -- CONSTANTS -- //
    private const float POLE_Y_SCALE_WHEN_FLAG_IS_RAISED = 1.361718f;


    // -- INSTANCE MEMBERS -- //
    [SerializeField]
    private Text numberText;

    [SerializeField]
    private GameObject pole;

    [SerializeField]
    private GameObject flag;

    private Transform transform;
    private Animator animator;
    private Transform poleTransform;


    // -- EVENT FUNCTIONS -- //
    private void Awake() {
        CacheComponents();
    }


    // -- INIT HELPERS -- //
    private void CacheComponents() {
        transform = GetComponent<Transform>();
        animator = GetComponent<Animator>();
        poleTransform = pole.GetComponent<Transform>();
    }


    // -- INSTANCE FUNCTIONS -- //
    public void PositionAt(Vector3 position) {
        transform.position = position;
    }

    public void SetNumber(int number) {
        // The number comes in zero-based, so mountain 0 is labelled 1.
        numberText.text = (number + 1).ToString () ;
    }

    public void RaiseFlag() {
        flag.SetActive(true);
        // The Animator is enabled only while the flag is raised, and the PopUp trigger plays once
        // it is on.
        animator.enabled = true;
        animator.SetTrigger("PopUp");
    }

    /// <summary>
    /// Undoes RaiseFlag: the Animator is turned off, the flag hidden and the pole scale set back to
    /// one, ready for the next raise.
    /// </summary>
    public void HideFlag() {
        animator.enabled = false;
        flag.SetActive(false);
        poleTransform.localScale = Vector3.one;
    }
}
