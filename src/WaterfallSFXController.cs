using UnityEngine;

/// <summary>
/// The waterfall sound, which follows the single reused waterfall.
/// </summary>
public class WaterfallSFXController : MonoBehaviour
{
    public static WaterfallSFXController instance;

    #region Public variables
    public AudioSource audioSource;
    #endregion

    #region Unity callbacks
    private void Awake()
    {
        instance = this;
    }
    #endregion

    #region Public functions
    /// <summary>
    /// The sound moves with the waterfall into its new gap.
    /// </summary>
    public void OnWaterfallRepositioned(Vector3 newWaterfallPosition)
    {
        transform.position = newWaterfallPosition;
    }
    #endregion
}
