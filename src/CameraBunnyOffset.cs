/// <summary>
/// Which framing offset the camera keeps around the bunny; None centres on it.
/// </summary>
public enum CameraBunnyOffset
{
    Uphill,
    Downhill,
    Waterfall,
    None,
}
