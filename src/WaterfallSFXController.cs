using System;
using UnityEngine;

/// <summary>
/// The waterfall sound, which follows the single reused waterfall.
/// </summary>
public class WaterfallSFXController : MonoBehaviour
{
    public static WaterfallSFXController instance;

    #region Unity callbacks
    private void Awake()
    {
        instance = this;
    }
    #endregion

    #region Public functions
    public void OnWaterfallRepositioned(Vector3 newWaterfallPosition)
    {
        throw new NotImplementedException("saved data");
    }
    #endregion
}
