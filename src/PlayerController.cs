using System;
using UnityEngine;

/// <summary>
/// The hopping bunny the player controls.
/// </summary>
public class PlayerController : MonoBehaviour
{
    #region enum
    public enum BunnyState
    {
        IDLE,
        DROWNING,
        REVIVING,
    }
    #endregion

    public static PlayerController instance;

    #region Public variables
    public bool isControllable;
    public int timesRevived;
    #endregion

    #region Custom getter
    public Vector2 GRAVITY { get { throw new NotImplementedException("the bunny"); } }
    public Vector2 BASE_JUMP_VELOCITY { get { throw new NotImplementedException("the bunny"); } }
    public BunnyState State { get { throw new NotImplementedException("the bunny"); } }
    public bool Lost { get { throw new NotImplementedException("the bunny"); } }
    public int Score { get { throw new NotImplementedException("the bunny"); } }
    public int NumHops { get { throw new NotImplementedException("the bunny"); } }
    public int NumSuperHops { get { throw new NotImplementedException("the bunny"); } }
    public Bunny SelectedBunny { get { throw new NotImplementedException("the bunny"); } }
    #endregion

    #region Public functions
    public void ResetPlayer()
    {
        throw new NotImplementedException("the bunny");
    }

    public void DoInitialJump()
    {
        throw new NotImplementedException("the bunny");
    }

    public void SetTrajectoryLineOfSight(bool isVisible)
    {
        throw new NotImplementedException("the bunny");
    }

    public void Revive(bool isFree)
    {
        throw new NotImplementedException("the bunny");
    }

    public void ReviveAfterDelay(float delay)
    {
        throw new NotImplementedException("the bunny");
    }

    public void Unsquash()
    {
        throw new NotImplementedException("the bunny");
    }
    #endregion
}
