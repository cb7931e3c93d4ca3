using System;
using UnityEngine;

/// <summary>
/// The overlay shown over the tutorial round.
/// </summary>
public class TutorialUIController : MonoBehaviour
{
    public void Hide(bool immediately = false)
    {
        throw new NotImplementedException("screens");
    }
}
