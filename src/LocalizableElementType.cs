/// <summary>
/// Whether a localized element is shown as text or loaded as a sprite from a Resources path.
/// </summary>
public enum LocalizableElementType
{
    Text,
    Image,
}
