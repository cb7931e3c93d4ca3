using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>
/// languages.xml as the game reads it, with the device language chosen the way the language
/// extractor reads it (LC_ALL): every id filled, image ids loading their sprite, and the "_"
/// templates of the bingo screen filled in the order each language reads.
/// </summary>
public class LocalizationTests
{
    [Theory]
    [InlineData("en_US.UTF-8", "Game over")]
    [InlineData("zh_CN.UTF-8", "游戏结束")]
    [InlineData("zh_TW.UTF-8", "遊戲結束")]
    public void EveryIdIsFilledInTheDeviceLanguageAndImagesLoad(string locale, string gameOver)
    {
        WithLocale(locale, () =>
        {
            new GameObject("LanguageManager").AddComponent<LanguageManager>();
            var dictionary = new GameObject("LocalizationDictionary").AddComponent<LocalizationDictionary>();
            new GameObject("LocalizationManager").AddComponent<LocalizationManager>();
            Image logo = LocalizedImage(LocalizableElementId.TitleScreenLogo, true);
            Image gameOverImage = LocalizedImage(LocalizableElementId.GameOverSprite, false);
            Engine.RunFrames(1);

            foreach (LocalizableElementId id in Enum.GetValues(typeof(LocalizableElementId)))
                Assert.False(string.IsNullOrEmpty(dictionary.GetLocalizedElement(id)), id.ToString());
            Assert.Equal(gameOver, dictionary.GetLocalizedElement(LocalizableElementId.GameOver));
            Assert.NotNull(logo.sprite);
            Assert.NotNull(gameOverImage.sprite);
            Assert.Empty(Engine.Errors);
        });
    }

    [Theory]
    [InlineData("en_US.UTF-8", "Buy Fat Bunny", "Collect 50 carrots with Fat Bunny", "Make 10 hops",
        "Reach mountain 3 with Fat Bunny", "Score 200 points with Fat Bunny", "100 carrots")]
    [InlineData("zh_CN.UTF-8", "购买胖兔子", "用胖兔子收集50根胡萝卜", "跳10次",
        "用胖兔子到达第3座山", "用胖兔子获得200分", "100根胡萝卜")]
    [InlineData("zh_TW.UTF-8", "購買胖兔子", "用胖兔子收集50根紅蘿蔔", "跳10次",
        "用胖兔子到達第3座山", "用胖兔子獲得200分", "100根紅蘿蔔")]
    public void BingoPopupsPutTheValuesInTheTemplates(string locale, string buy, string carrotsWith, string hops,
        string mountainWith, string pointsWith, string carrotReward)
    {
        WithLocale(locale, () =>
        {
            new GameObject("LanguageManager").AddComponent<LanguageManager>();
            new GameObject("LocalizationDictionary").AddComponent<LocalizationDictionary>();
            Engine.RunFrames(1);
            BingoUIController bingo = LoadBingoScreen(out Text popUpText);

            string[] expected = { buy, carrotsWith, hops, mountainWith, pointsWith };
            for (int tile = 0; tile < expected.Length; tile++)
            {
                bingo.ShowPopUp(tile);
                Assert.Equal(expected[tile], popUpText.text);
            }
            bingo.SetReward(new BingoCarrotReward(100));
            Assert.Equal(carrotReward, bingo.lowerRewardBanner.text);
            Assert.Empty(Engine.Errors);
        });
    }

    private static void WithLocale(string locale, Action test)
    {
        string previous = Environment.GetEnvironmentVariable("LC_ALL");
        Environment.SetEnvironmentVariable("LC_ALL", locale);
        try
        {
            Engine.Reset();
            test();
        }
        finally
        {
            Environment.SetEnvironmentVariable("LC_ALL", previous);
            Engine.Reset();
        }
    }

    private static Image LocalizedImage(LocalizableElementId id, bool isSpecialCase)
    {
        var go = new GameObject(id.ToString(), typeof(Image));
        var element = go.AddComponent<LocalizableUIElement>();
        SetField(element, "localizableElementId", id);
        SetField(element, "localizableElementType", LocalizableElementType.Image);
        SetField(element, "isSpecialCase", isSpecialCase);
        return go.GetComponent<Image>();
    }

    /// <summary>
    /// The bingo screen with a saved card of five tiles (buy, carrots with a bunny, hops, mountain
    /// with a bunny, points with a bunny) and the one bunny they name, its fields set as the scene
    /// sets them.
    /// </summary>
    private static BingoUIController LoadBingoScreen(out Text popUpText)
    {
        const BunniesManager.BunnyId fat = BunniesManager.BunnyId.FATBUNNY;
        var card = new BingoCard(BingoDifficulty.Easy);
        card.Tiles[0] = new BingoTile(fat, BingoCondition.Buy, null);
        card.Tiles[1] = new BingoTile(fat, BingoCondition.Carrots, 50);
        card.Tiles[2] = new BingoTile(null, BingoCondition.Hops, 10);
        card.Tiles[3] = new BingoTile(fat, BingoCondition.Mountain, 3);
        card.Tiles[4] = new BingoTile(fat, BingoCondition.Points, 200);
        Engine.DataPath = Path.Combine(AppContext.BaseDirectory, "LocalizationTestsData");
        using (FileStream file = File.Create(Application.persistentDataPath + "/bingo.txt"))
            new BinaryFormatter().Serialize(file, card);

        BingoUIController bingo = null;
        Text text = null;
        Engine.RegisterScene("Bingo", () =>
        {
            new GameObject("MonetizationManager", typeof(MonetizationManager));
            var bunny = new GameObject("FatBunny", typeof(Animator)).AddComponent<Bunny>();
            bunny.bunnyId = fat;
            bunny.outline = bunny.GetComponent<Animator>();
            SetField(bunny, "bunnyNameId", LocalizableElementId.FatBunny);
            new GameObject("BunniesManager").AddComponent<BunniesManager>().bunnies = new[] { bunny };
            new GameObject("BingoSystemController", typeof(BingoSystemController));

            bingo = new GameObject("BingoUI", typeof(Animator)).AddComponent<BingoUIController>();
            bingo.tiles = new GameObject[9];
            for (int i = 0; i < 9; i++)
            {
                bingo.tiles[i] = new GameObject("Tile" + i, typeof(RectTransform));
                foreach (string part in new[] { "Content", "StampRing", "StampRingAnimation" })
                    new GameObject(part, typeof(RectTransform)).transform.SetParent(bingo.tiles[i].transform);
            }
            bingo.anyLowerTile = (RectTransform)bingo.tiles[6].transform;
            bingo.stampParent = new GameObject("StampParent", typeof(RectTransform));
            bingo.lowerRewardBanner = new GameObject("LowerRewardBanner", typeof(Text)).GetComponent<Text>();
            bingo.rewardImage = new GameObject("RewardImage", typeof(Image)).GetComponent<Image>();
            text = new GameObject("PopUpText", typeof(Text)).GetComponent<Text>();
            SetField(bingo, "popUpParent", new GameObject("PopUp"));
            SetField(bingo, "popUpText", text);
        });
        Engine.LoadScene(0);
        // What the bingo screen's owner does before the card is shown.
        bingo.Initialize();
        popUpText = text;
        return bingo;
    }

    private static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
