/*
 * Drives one capsule: it picks a random variant, moves itself between the dispenser and the
 * gachapon to change draw order, and fires animator triggers. Triggers are cleared before each new
 * one so a leftover trigger can't fire. The last methods pass calls on to the gachapon and
 * dispenser.
 */
using UnityEngine;
using UnityEngine.UI;

public class GachaBallController : MonoBehaviour
{
	public GachaponController gachapon;
	public Animator animator;
	public Image bunny;
	public GameObject[] rims;
	public GameObject[] bottoms;

	public void Reset()
	{
		ResetSortingOrder();
		ResetTriggers();
		// The int Range excludes its maximum, so a bottom and its rim at the same index show. Rims
		// must have at least as many entries as bottoms.
		int ballIndex = UnityEngine.Random.Range(0, bottoms.Length);
		for (int i = 0; i < bottoms.Length; i++)
		{
			bottoms[i].gameObject.SetActive(i == ballIndex);
			rims[i].gameObject.SetActive(i == ballIndex);
		}
	}

	public void Animate(Sprite sprite)
	{
		bunny.sprite = sprite;
		ResetTriggers();
		animator.SetTrigger("Animate");
	}

	public void HideBackground()
	{
		if (!gameObject.activeInHierarchy) { return; }
		ResetTriggers();
		animator.SetTrigger("HideBackground");
	}

	public void SwitchSortingOrder()
	{
		transform.SetParent(gachapon.transform);
		// Later UI siblings draw on top, so the capsule renders above the gachapon's other
		// children.
		transform.SetAsLastSibling();
	}

	public void ResetSortingOrder()
	{
		transform.SetParent(gachapon.dispenser.transform);
		transform.SetSiblingIndex(9);
	}

	public void HideGachapon()
	{
		gachapon.dispenser.Hide();
	}

	public void OnAnimationComplete()
	{
		gachapon.OnGachaponComplete();
	}

	public void ResetTriggers()
	{
		if (!gameObject.activeInHierarchy) { return; }
		animator.ResetTrigger("Idle");
		animator.ResetTrigger("Animate");
		animator.ResetTrigger("HideBackground");
	}
}
