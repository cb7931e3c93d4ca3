using UnityEngine;

/// <summary>
/// An unlockable bunny skin standing on a mountain peak. The bunny claims it by reaching it: the
/// skin becomes owned, the mountain forgets it, and the camera plays the reward.
/// </summary>
public class PeakSkin : MonoBehaviour
{
    private const float REACH_RADIUS = 0.6f;

    private Mountain mountain;
    private bool isTease;

    /// <summary>
    /// A tease only shows the skin on the peak; it cannot be claimed.
    /// </summary>
    public void Initialize(Mountain mountain, bool isTease)
    {
        this.mountain = mountain;
        this.isTease = isTease;

        GameObject peak = mountain.PeakPlatform;
        Vector3 position = peak.transform.position;
        position.y = Landform.GetCornerOfPlatform(peak, PlatformCorner.UpperLeft).y + PlayerController.CENTER_ABOVE_GROUND;
        // It stands on the peak as the player's bunny stands on a platform.
        position.z = WorldManager.Instance.terrainContainer.transform.position.z;
        transform.position = position;

        // What the bunny meets when it reaches the skin.
        CircleCollider2D reach = gameObject.AddComponent<CircleCollider2D>();
        reach.isTrigger = true;
        reach.radius = REACH_RADIUS;
    }

    /// <summary>
    /// Called when the player's bunny reaches the skin. The camera hands control back when the
    /// reward has played.
    /// </summary>
    public void Claim()
    {
        if (isTease || mountain.SkinReward != this)
        {
            return;
        }

        Bunny bunny = GetComponent<Bunny>();
        PlayerDataManager.Instance.SetBunnyOwnership(bunny.bunnyId, true);
        PlayerDataManager.Instance.NewBunniesAvailable = true;
        mountain.OnSkinClaimed();
        GetComponent<CircleCollider2D>().enabled = false;

        PlayerController.instance.isControllable = false;
        CameraController.Instance.BeginPeakSkinAnimationMode(this);
    }
}
