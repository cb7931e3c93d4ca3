/// <summary>
/// The languages the UI is shown in.
/// </summary>
public enum Language
{
    English,
    ChineseSimplified,
    ChineseTraditional,
}
