/// <summary>
/// A corner of a platform: Left corners lie towards -x and Lower corners towards -y of its centre
/// before rotation.
/// </summary>
public enum PlatformCorner
{
    UpperLeft,
    UpperRight,
    LowerLeft,
    LowerRight,
}
