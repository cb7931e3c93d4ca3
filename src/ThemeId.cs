/// <summary>
/// Scenery themes; the first is the default one.
/// </summary>
public enum ThemeId
{
    Default,
    Frosty,
    Disco,
    Idol,
    Easter,
    MoneyGod,
    Ruski,
    Viking,
}
