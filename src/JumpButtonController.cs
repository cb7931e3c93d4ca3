using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Manages the jump button the player uses to jump.
/// </summary>
public class JumpButtonController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /* CLASS MEMBERS */
    private PlayerController player;        // the player





    /* PUBLIC METHODS */
    public void OnPointerDown(PointerEventData eventData)
    {
        player.Squash();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        player.Jump();
    }




    /* PRIVATE METHODS */
    // Use this for initialization
    void Start()
    {
        // The player is read in Start, after GameManager sets its Instance in Awake.
        player = GameManager.Instance.player;
    }
}
