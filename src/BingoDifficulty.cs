/// <summary>
/// Difficulty of a new bingo card. Saved with the bingo card, so the order must stay.
/// </summary>
public enum BingoDifficulty
{
    Easy,
    Medium,
    Hard,
}
