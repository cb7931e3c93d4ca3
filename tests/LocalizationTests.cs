/*
 * Opens the bingo screen for a returning player in English and in Simplified Chinese, using a
 * saved card with one tile of each condition. It shows each tile's pop-up and compares the text
 * with a full sentence, then does the same for the carrot reward banner. The expected strings show
 * the values placed in each language's word order: "用胖兔子收集50根胡萝卜" puts the bunny before the verb,
 * while the English sentence ends with the bunny.
 */
using UnityEngine.UI;
using Xunit;
using BunnyId = BunniesManager.BunnyId;

/// <summary>
/// The "_" templates of the bingo screen, filled in the order each language reads, on a returning
/// player's saved card.
/// </summary>
public class LocalizationTests : GameTest
{
    [Theory]
    [InlineData("en_US.UTF-8", "Buy Fat Bunny", "Collect 50 carrots with Fat Bunny", "Make 10 hops",
        "Reach mountain 3 with Fat Bunny", "Score 200 points with Fat Bunny", "100 carrots")]
    [InlineData("zh_CN.UTF-8", "购买胖兔子", "用胖兔子收集50根胡萝卜", "跳10次",
        "用胖兔子到达第3座山", "用胖兔子获得200分", "100根胡萝卜")]
    public void BingoPopupsPutTheValuesInTheTemplates(string locale, string buy, string carrotsWith, string hops,
        string mountainWith, string pointsWith, string carrotReward)
    {
        TestGame.InLocale(locale, () =>
        {
            // The Buy tile passes a null target because buying has no amount to reach; the other
            // four carry the numbers that appear in the expected sentences.
            TestGame.StartReturning(TestGame.Card(new BingoTile(BunnyId.FATBUNNY, BingoCondition.Buy, null),
                new BingoTile(BunnyId.FATBUNNY, BingoCondition.Carrots, 50), new BingoTile(null, BingoCondition.Hops, 10),
                new BingoTile(BunnyId.FATBUNNY, BingoCondition.Mountain, 3), new BingoTile(BunnyId.FATBUNNY, BingoCondition.Points, 200)));
            BingoUIController bingo = UIManager.Instance.bingoUI;
            UIManager.Instance.ShowBingoUI(true);
            Text popUpText = Host.GameHost.FindObject("PopUpText").GetComponent<Text>();

            string[] expected = { buy, carrotsWith, hops, mountainWith, pointsWith };
            // Tile index i is the i-th tile given to Card, so expected[i] is the sentence for that
            // tile, and all five pop-ups write to the same PopUpText label.
            for (int tile = 0; tile < expected.Length; tile++)
            {
                bingo.ShowPopUp(tile);
                Assert.Equal(expected[tile], popUpText.text);
            }
            // Both languages put the count before the unit, giving "100 carrots" and "100根胡萝卜".
            bingo.SetReward(new BingoCarrotReward(100));
            Assert.Equal(carrotReward, bingo.lowerRewardBanner.text);
        });
    }
}
