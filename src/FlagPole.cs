/*
 * Caches its Animator and Transform on Awake. Unfurl reactivates the object and fires the "PopUp"
 * trigger, while Hide and PositionAt only deactivate or move it.
 */
using UnityEngine;

public class FlagPole : MonoBehaviour
{
    // Private
    private Animator animator;
    private Transform transform;

    void Awake()
    {
        CacheComponents();
    }

    private void CacheComponents()
    {
        animator = GetComponent<Animator>();
        transform = GetComponent<Transform>();
    }

    public void Unfurl()
    {
        gameObject.SetActive(true);
        animator.enabled = true;
        animator.SetTrigger("PopUp");
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void PositionAt(Vector3 position)
    {
        transform.position = position;
    }
}
