/// <summary>
/// What a bingo tile asks for. Saved with the bingo card, so the order must stay.
/// </summary>
public enum BingoCondition
{
    Buy,
    Carrots,
    Hops,
    Mountain,
    Points,
}
