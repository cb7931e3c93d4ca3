/// <summary>
/// The kind of decoration a Decoration component tags.
/// </summary>
public enum DecorationType
{
    Bush,
    Grass1,
    Grass2,
}
