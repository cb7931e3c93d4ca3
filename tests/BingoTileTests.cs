/*
 * Checks the rules BingoTile.Verify applies at the end of a round. From the calls below, Verify
 * takes the playing bunny and five results in the order points, mountain, carrots, hops, then a
 * fifth value. It returns true only on the round that first meets the tile's target, and a tile
 * tied to a bunny counts only that bunny. Tiles compare equal by their rule, not by reference.
 */
using Xunit;

/// <summary>
/// The rules a bingo tile is stamped by at the end of a round.
/// </summary>
public class BingoTileTests
{
    [Fact]
    public void ATileForABunnyIsCompletedOnlyByThatBunnyAndOnlyOnce()
    {
        var tile = new BingoTile(BunniesManager.BunnyId.FATBUNNY, BingoCondition.Carrots, 50);

        // 49 of a 50-carrot target misses, and 50 carrots by POOBUNNY does not count for a
        // FATBUNNY tile, so both calls are false before the matching call succeeds.
        Assert.False(tile.Verify(BunniesManager.BunnyId.FATBUNNY, 0, 0, 49, 0, 0));
        Assert.False(tile.Verify(BunniesManager.BunnyId.POOBUNNY, 0, 0, 50, 0, 0));
        Assert.True(tile.Verify(BunniesManager.BunnyId.FATBUNNY, 0, 0, 50, 0, 0));
        // Already stamped: a later round does not report it again.
        Assert.False(tile.Verify(BunniesManager.BunnyId.FATBUNNY, 0, 0, 500, 0, 0));
        Assert.True(tile.IsCompleted);
    }

    [Fact]
    public void EachConditionReadsItsOwnResult()
    {
        var hops = new BingoTile(null, BingoCondition.Hops, 10);
        // Every other result is above 10 but hops is 9, so only the hops slot is read. A tile with
        // a null bunny is completed here by POOBUNNY and below by FATBUNNY.
        Assert.False(hops.Verify(BunniesManager.BunnyId.POOBUNNY, 100, 10, 100, 9, 9));
        Assert.True(hops.Verify(BunniesManager.BunnyId.POOBUNNY, 0, 0, 0, 10, 0));

        var mountain = new BingoTile(null, BingoCondition.Mountain, 3);
        // Mountain 2 of 3 fails even though the points, carrots and hops values are all 3.
        Assert.False(mountain.Verify(BunniesManager.BunnyId.FATBUNNY, 3, 2, 3, 3, 3));
        Assert.True(mountain.Verify(BunniesManager.BunnyId.FATBUNNY, 0, 3, 0, 0, 0));

        var points = new BingoTile(null, BingoCondition.Points, 200);
        Assert.False(points.Verify(BunniesManager.BunnyId.FATBUNNY, 199, 200, 200, 200, 200));
        Assert.True(points.Verify(BunniesManager.BunnyId.FATBUNNY, 200, 0, 0, 0, 0));
    }

    [Fact]
    public void TilesAreEqualByTheirRuleAndNeverEqualToNull()
    {
        var tile = new BingoTile(null, BingoCondition.Hops, 10);
        // A separately built tile with the same bunny, condition and target is ==, while a
        // different bunny alone makes two tiles differ.
        Assert.True(tile == new BingoTile(null, BingoCondition.Hops, 10));
        Assert.True(tile != new BingoTile(BunniesManager.BunnyId.FATBUNNY, BingoCondition.Hops, 10));
        // Null is checked on both sides, so == and != must accept a null operand in either
        // position.
        Assert.False(tile == null);
        Assert.True(null != tile);
    }
}
