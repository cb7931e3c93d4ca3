using System;
using UnityEngine;

/// <summary>
/// An unlockable bunny skin standing on a mountain peak.
/// </summary>
public class PeakSkin : MonoBehaviour
{
    public void Initialize(Mountain mountain, bool isTease)
    {
        throw new NotImplementedException("the bunny");
    }
}
