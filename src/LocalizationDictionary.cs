/*
 * Loads the localized strings for the detected language from the languages XML resource into a
 * persistent singleton that LocalizationManager queries by LocalizableElementId. Awake keeps one
 * instance and creates two dictionaries. Start first fills the map from XML id strings to enum
 * values, then reads the XML section for the chosen language and translates each entry's id
 * through that map. For Text elements a value is the display string, while for Image elements it
 * is a Resources path to a sprite. Lookups for ids without a value log and return an empty string,
 * which callers treat as nothing to apply.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class LocalizationDictionary : MonoBehaviour 
{
    /// <summary>
    /// Maps each id attribute used in the XML to its enum value. It is filled in Start before any
    /// XML is read, since every entry's id must be found here.
    /// </summary>
    private Dictionary<string,LocalizableElementId> xmlIdsToLocalizeableElementIds;
    /// <summary>
    /// Holds the text for one language only, keyed by enum value. It stays empty until Start runs,
    /// so lookups made earlier all come back empty.
    /// </summary>
    private Dictionary<LocalizableElementId, string> localizedElements;

    /// <summary>
    /// Set by the first instance to Awake; later instances destroy themselves.
    /// </summary>
    public static LocalizationDictionary Instance; // Singleton, since only one is ever needed in the scene!

    /// <summary>
    /// Awake runs before any Start, so the dictionaries exist before Start fills them and before
    /// other objects can call GetLocalizedElement.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (Instance != this)
        {
            // A second copy, for example from loading the scene that holds one again, is removed.
            // Returning here keeps it from building dictionaries of its own.
            Destroy(this.gameObject);
            return;
        }
        // Reached only by the instance that holds Instance, whose dictionaries must outlive scene
        // loads.
        DontDestroyOnLoad(this.gameObject);

        xmlIdsToLocalizeableElementIds = new Dictionary<string, LocalizableElementId>();
        localizedElements = new Dictionary<LocalizableElementId, string>();
    }

    /// <summary>
    /// Runs after every Awake of the loaded scene, so a LanguageManager loaded with it has already
    /// extracted the system language when FillLocalizedStrings reads it.
    /// </summary>
    private void Start()
    {
        // Order matters: the map must be complete before entries are translated, or the first XML
        // id would not be found.
        FillXmlIdsToLocalizableElementIds();
        FillLocalizedStrings();
    }

    /// <summary>
    /// Every key is spelled exactly like its enum member, so a new XML entry needs both a
    /// LocalizableElementId member and a matching line here. Dictionary.Add throws on a repeated
    /// key, so each XML id may appear only once in this list.
    /// </summary>
    private void FillXmlIdsToLocalizableElementIds() // Ids from languages.xml
    {
        // Keys are matched case-sensitively against the id attribute, so an XML id of "ok" would
        // not find the OK entry.
        xmlIdsToLocalizeableElementIds.Add("AreYouSure", LocalizableElementId.AreYouSure);
        xmlIdsToLocalizeableElementIds.Add("Art", LocalizableElementId.Art);
        xmlIdsToLocalizeableElementIds.Add("Audio", LocalizableElementId.Audio);
        xmlIdsToLocalizeableElementIds.Add("Bingo", LocalizableElementId.Bingo);
        xmlIdsToLocalizeableElementIds.Add("BingoBunnies", LocalizableElementId.BingoBunnies);
        xmlIdsToLocalizeableElementIds.Add("Buy", LocalizableElementId.Buy);
        xmlIdsToLocalizeableElementIds.Add("BuyThisBunny", LocalizableElementId.BuyThisBunny);
        xmlIdsToLocalizeableElementIds.Add("By", LocalizableElementId.By);
        xmlIdsToLocalizeableElementIds.Add("CarrotStore", LocalizableElementId.CarrotStore);
        xmlIdsToLocalizeableElementIds.Add("CollectCarrots", LocalizableElementId.CollectCarrots);
        xmlIdsToLocalizeableElementIds.Add("CollectCarrotsWith", LocalizableElementId.CollectCarrotsWith);
        xmlIdsToLocalizeableElementIds.Add("Continue", LocalizableElementId.Continue);
        xmlIdsToLocalizeableElementIds.Add("Credits", LocalizableElementId.Credits);
        xmlIdsToLocalizeableElementIds.Add("DeleteEverything", LocalizableElementId.DeleteEverything);
        xmlIdsToLocalizeableElementIds.Add("Developed", LocalizableElementId.Developed);
        xmlIdsToLocalizeableElementIds.Add("ExclamationMark", LocalizableElementId.ExclamationMark);
        xmlIdsToLocalizeableElementIds.Add("Feedback", LocalizableElementId.Feedback);
        xmlIdsToLocalizeableElementIds.Add("Gachapon", LocalizableElementId.Gachapon);
        xmlIdsToLocalizeableElementIds.Add("GameOver", LocalizableElementId.GameOver);
        xmlIdsToLocalizeableElementIds.Add("GetHops", LocalizableElementId.GetHops);
        xmlIdsToLocalizeableElementIds.Add("GetHopsWith", LocalizableElementId.GetHopsWith);
        xmlIdsToLocalizeableElementIds.Add("GetPoints", LocalizableElementId.GetPoints);
        xmlIdsToLocalizeableElementIds.Add("GetPointsWith", LocalizableElementId.GetPointsWith);
        xmlIdsToLocalizeableElementIds.Add("GetCarrots", LocalizableElementId.GetCarrots);
        xmlIdsToLocalizeableElementIds.Add("GotIt", LocalizableElementId.GotIt);
        xmlIdsToLocalizeableElementIds.Add("Groovy", LocalizableElementId.Groovy);
        xmlIdsToLocalizeableElementIds.Add("HeadStart", LocalizableElementId.HeadStart);
        xmlIdsToLocalizeableElementIds.Add("HighScore", LocalizableElementId.HighScore);
        xmlIdsToLocalizeableElementIds.Add("HoldAndRelease", LocalizableElementId.HoldAndRelease);
        xmlIdsToLocalizeableElementIds.Add("Loading", LocalizableElementId.Loading);
        xmlIdsToLocalizeableElementIds.Add("MountainBunnies", LocalizableElementId.MountainBunnies);
        xmlIdsToLocalizeableElementIds.Add("NewHighScore", LocalizableElementId.NewHighScore);
        xmlIdsToLocalizeableElementIds.Add("NotEnoughCarrots", LocalizableElementId.NotEnoughCarrots);
        xmlIdsToLocalizeableElementIds.Add("NumCarrots", LocalizableElementId.NumCarrots);
        xmlIdsToLocalizeableElementIds.Add("NumPoints", LocalizableElementId.NumPoints);
        xmlIdsToLocalizeableElementIds.Add("OK", LocalizableElementId.OK);
        xmlIdsToLocalizeableElementIds.Add("PowerUpAlreadyActivated", LocalizableElementId.PowerUpAlreadyActivated);
        xmlIdsToLocalizeableElementIds.Add("PremiumBunnies", LocalizableElementId.PremiumBunnies);
        xmlIdsToLocalizeableElementIds.Add("PreviewYourJump", LocalizableElementId.PreviewYourJump);
        xmlIdsToLocalizeableElementIds.Add("Programming", LocalizableElementId.Programming);
        xmlIdsToLocalizeableElementIds.Add("QuestionMark", LocalizableElementId.QuestionMark);
        xmlIdsToLocalizeableElementIds.Add("ReachMountain", LocalizableElementId.ReachMountain);
        xmlIdsToLocalizeableElementIds.Add("ReachMountainWith", LocalizableElementId.ReachMountainWith);
        xmlIdsToLocalizeableElementIds.Add("ResetProgress", LocalizableElementId.ResetProgress);
        xmlIdsToLocalizeableElementIds.Add("Score", LocalizableElementId.Score);
        xmlIdsToLocalizeableElementIds.Add("ShopBunnies", LocalizableElementId.ShopBunnies);
        xmlIdsToLocalizeableElementIds.Add("StartAtCheckpoint", LocalizableElementId.StartAtCheckpoint);
        xmlIdsToLocalizeableElementIds.Add("ThanksTo", LocalizableElementId.ThanksTo);
        xmlIdsToLocalizeableElementIds.Add("Trajectory", LocalizableElementId.Trajectory);
        xmlIdsToLocalizeableElementIds.Add("UnlockAtMountain", LocalizableElementId.UnlockAtMountain);
        xmlIdsToLocalizeableElementIds.Add("UnlockByBingo", LocalizableElementId.UnlockByBingo);
        xmlIdsToLocalizeableElementIds.Add("Unlocked", LocalizableElementId.Unlocked);
        xmlIdsToLocalizeableElementIds.Add("WatchAd", LocalizableElementId.WatchAd);
        xmlIdsToLocalizeableElementIds.Add("AlienBunny", LocalizableElementId.AlienBunny);
        xmlIdsToLocalizeableElementIds.Add("AstroBunny", LocalizableElementId.AstroBunny);
        xmlIdsToLocalizeableElementIds.Add("BadBunny", LocalizableElementId.BadBunny);
        xmlIdsToLocalizeableElementIds.Add("BoneBunny", LocalizableElementId.BoneBunny);
        xmlIdsToLocalizeableElementIds.Add("BossBunny", LocalizableElementId.BossBunny);
        xmlIdsToLocalizeableElementIds.Add("CatBoyBunny", LocalizableElementId.CatBoyBunny);
        xmlIdsToLocalizeableElementIds.Add("CatGirlBunny", LocalizableElementId.CatGirlBunny);
        xmlIdsToLocalizeableElementIds.Add("CaveBunny", LocalizableElementId.CaveBunny);
        xmlIdsToLocalizeableElementIds.Add("ClownBunny", LocalizableElementId.ClownBunny);
        xmlIdsToLocalizeableElementIds.Add("DummyBunny", LocalizableElementId.DummyBunny);
        xmlIdsToLocalizeableElementIds.Add("FatBunny", LocalizableElementId.FatBunny);
        xmlIdsToLocalizeableElementIds.Add("FrostyBunny", LocalizableElementId.FrostyBunny);
        xmlIdsToLocalizeableElementIds.Add("GhostBunny", LocalizableElementId.GhostBunny);
        xmlIdsToLocalizeableElementIds.Add("GladiatorBunny", LocalizableElementId.GladiatorBunny);
        xmlIdsToLocalizeableElementIds.Add("GothBunny", LocalizableElementId.GothBunny);
        xmlIdsToLocalizeableElementIds.Add("GroovyBunny", LocalizableElementId.GroovyBunny);
        xmlIdsToLocalizeableElementIds.Add("KungFuBunny", LocalizableElementId.KungFuBunny);
        xmlIdsToLocalizeableElementIds.Add("ManiacBunny", LocalizableElementId.ManiacBunny);
        xmlIdsToLocalizeableElementIds.Add("MimeBunny", LocalizableElementId.MimeBunny);
        xmlIdsToLocalizeableElementIds.Add("PirateBunny", LocalizableElementId.PirateBunny);
        xmlIdsToLocalizeableElementIds.Add("PooBunny", LocalizableElementId.PooBunny);
        xmlIdsToLocalizeableElementIds.Add("PrincessBunny", LocalizableElementId.PrincessBunny);
        xmlIdsToLocalizeableElementIds.Add("PumpkinBunny", LocalizableElementId.PumpkinBunny);
        xmlIdsToLocalizeableElementIds.Add("RetroBunny", LocalizableElementId.RetroBunny);
        xmlIdsToLocalizeableElementIds.Add("RoboBunny", LocalizableElementId.RoboBunny);
        xmlIdsToLocalizeableElementIds.Add("SamuraiBunny", LocalizableElementId.SamuraiBunny);
        xmlIdsToLocalizeableElementIds.Add("SeniorBunny", LocalizableElementId.SeniorBunny);
        xmlIdsToLocalizeableElementIds.Add("ShadowBunny", LocalizableElementId.ShadowBunny);
        xmlIdsToLocalizeableElementIds.Add("ShinyBunny", LocalizableElementId.ShinyBunny);
        xmlIdsToLocalizeableElementIds.Add("SirBunny", LocalizableElementId.SirBunny);
        xmlIdsToLocalizeableElementIds.Add("SpookyBunny", LocalizableElementId.SpookyBunny);
        xmlIdsToLocalizeableElementIds.Add("UnicornBunny", LocalizableElementId.UnicornBunny);
        xmlIdsToLocalizeableElementIds.Add("ZombieBunny", LocalizableElementId.ZombieBunny);
        xmlIdsToLocalizeableElementIds.Add("ChinesePrincessBunny", LocalizableElementId.ChinesePrincessBunny);
        xmlIdsToLocalizeableElementIds.Add("EmperorBunny", LocalizableElementId.EmperorBunny);
        xmlIdsToLocalizeableElementIds.Add("MoneyGodBunny", LocalizableElementId.MoneyGodBunny);
        xmlIdsToLocalizeableElementIds.Add("MonkeyKingBunny", LocalizableElementId.MonkeyKingBunny);
        xmlIdsToLocalizeableElementIds.Add("ShibaBunny", LocalizableElementId.ShibaBunny);
        xmlIdsToLocalizeableElementIds.Add("Carrots", LocalizableElementId.Carrots);
        xmlIdsToLocalizeableElementIds.Add("GameOverSprite", LocalizableElementId.GameOverSprite);
        // Buy_ is a separate XML id from Buy; the trailing underscore is part of both the key and
        // the enum name.
        xmlIdsToLocalizeableElementIds.Add("Buy_", LocalizableElementId.Buy_);
        xmlIdsToLocalizeableElementIds.Add("CarrotPack1Price", LocalizableElementId.CarrotPack1Price);
        xmlIdsToLocalizeableElementIds.Add("CarrotPack2Price", LocalizableElementId.CarrotPack2Price);
        xmlIdsToLocalizeableElementIds.Add("CarrotPack3Price", LocalizableElementId.CarrotPack3Price);
        // TitleScreenLogo and TitleScreenLogoChineseNewYear values are Resources sprite paths;
        // LocalizationManager loads them with Resources.Load<Sprite> for the title logo.
        xmlIdsToLocalizeableElementIds.Add("TitleScreenLogo", LocalizableElementId.TitleScreenLogo);
        xmlIdsToLocalizeableElementIds.Add("TitleScreenLogoChineseNewYear", LocalizableElementId.TitleScreenLogoChineseNewYear);
        xmlIdsToLocalizeableElementIds.Add("TitleScreenLogoEaster", LocalizableElementId.TitleScreenLogoEaster);
        xmlIdsToLocalizeableElementIds.Add("RestorePurchases", LocalizableElementId.RestorePurchases);
        xmlIdsToLocalizeableElementIds.Add("TryABunny", LocalizableElementId.TryABunny);
        xmlIdsToLocalizeableElementIds.Add("CongratsYouGot", LocalizableElementId.CongratsYouGot);
        xmlIdsToLocalizeableElementIds.Add("RateTheGame", LocalizableElementId.RateTheGame);
        xmlIdsToLocalizeableElementIds.Add("NoInternetConnection", LocalizableElementId.NoInternetConnection);
        xmlIdsToLocalizeableElementIds.Add("PremiumBunnyPrice", LocalizableElementId.PremiumBunnyPrice);
        xmlIdsToLocalizeableElementIds.Add("BingoSeparator", LocalizableElementId.BingoSeparator);
        xmlIdsToLocalizeableElementIds.Add("GachaponSeparator", LocalizableElementId.GachaponSeparator);
        xmlIdsToLocalizeableElementIds.Add("ShopSeparator", LocalizableElementId.ShopSeparator);
        xmlIdsToLocalizeableElementIds.Add("PremiumSeparator", LocalizableElementId.PremiumSeparator);
        xmlIdsToLocalizeableElementIds.Add("MountainSeparator", LocalizableElementId.MountainSeparator);
        xmlIdsToLocalizeableElementIds.Add("RestoreSuccessful", LocalizableElementId.RestoreSuccessful);
        xmlIdsToLocalizeableElementIds.Add("CMGESubtitle", LocalizableElementId.CMGESubtitle);
        xmlIdsToLocalizeableElementIds.Add("HowToPlay", LocalizableElementId.HowToPlay);
        xmlIdsToLocalizeableElementIds.Add("Next", LocalizableElementId.Next);
        xmlIdsToLocalizeableElementIds.Add("ComeBackIn", LocalizableElementId.ComeBackIn);
        xmlIdsToLocalizeableElementIds.Add("DontHitTheSlopes", LocalizableElementId.DontHitTheSlopes);
        xmlIdsToLocalizeableElementIds.Add("Try", LocalizableElementId.Try);
        xmlIdsToLocalizeableElementIds.Add("SignOut", LocalizableElementId.SignOut);
        xmlIdsToLocalizeableElementIds.Add("SnapshotShareMessage", LocalizableElementId.SnapshotShareMessage);
        xmlIdsToLocalizeableElementIds.Add("ChineseNewYearShopMessage", LocalizableElementId.ChineseNewYearShopMessage);
        xmlIdsToLocalizeableElementIds.Add("CheckBingo", LocalizableElementId.CheckBingo);
        xmlIdsToLocalizeableElementIds.Add("PremiumBunnyPromoPrice", LocalizableElementId.PremiumBunnyPromoPrice);
        xmlIdsToLocalizeableElementIds.Add("EasterBunny", LocalizableElementId.EasterBunny);
        xmlIdsToLocalizeableElementIds.Add("VikingBunny", LocalizableElementId.VikingBunny);
        xmlIdsToLocalizeableElementIds.Add("VampireBunny", LocalizableElementId.VampireBunny);
        xmlIdsToLocalizeableElementIds.Add("RuskiBunny", LocalizableElementId.RuskiBunny);
        xmlIdsToLocalizeableElementIds.Add("PoliceBunny", LocalizableElementId.PoliceBunny);
        xmlIdsToLocalizeableElementIds.Add("CactusBunny", LocalizableElementId.CactusBunny);
        xmlIdsToLocalizeableElementIds.Add("SuperBunny", LocalizableElementId.SuperBunny);
        xmlIdsToLocalizeableElementIds.Add("FiftyPercentOff", LocalizableElementId.FiftyPercentOff);
        xmlIdsToLocalizeableElementIds.Add("QuitTheGame", LocalizableElementId.QuitTheGame);
        xmlIdsToLocalizeableElementIds.Add("SigningIn", LocalizableElementId.SigningIn);
        xmlIdsToLocalizeableElementIds.Add("BuyNow", LocalizableElementId.BuyNow);
        xmlIdsToLocalizeableElementIds.Add("EasterPromotion", LocalizableElementId.EasterPromotion);
        xmlIdsToLocalizeableElementIds.Add("Only", LocalizableElementId.Only);
    }

    /// <summary>
    /// Reads the language section that matches SystemLanguage and copies each entry's text into
    /// localizedElements. Any failure here throws out of Start and leaves the dictionary partly
    /// filled, so every later lookup for the unread ids returns empty.
    /// </summary>
    private void FillLocalizedStrings()
    {
        // Loads the asset named languages from a Resources folder. If it is missing, the cast
        // gives null and the next line throws.
        TextAsset localizationXmlAsset = Resources.Load("languages") as TextAsset;

        XmlDocument xml = new XmlDocument();
        // The whole XML text is parsed at once; malformed XML throws XmlException.
        xml.LoadXml(localizationXmlAsset.text);

        string desiredLanguage = string.Empty;

        // Picks the value of the name attribute of the language element to read. For example,
        // ChineseTraditional selects TraditionalChinese.
        if(LanguageManager.Instance == null)
        {
            // LanguageManager.Instance searches by object name, so null here means no object named
            // LanguageManager could be found, and English is used.
            desiredLanguage = "English";
        }
        else if(LanguageManager.Instance.SystemLanguage == Language.ChineseSimplified)
        {
            desiredLanguage = "SimplifiedChinese";
        }
        else if(LanguageManager.Instance.SystemLanguage == Language.ChineseTraditional)
        {
            desiredLanguage = "TraditionalChinese";
        }
        else
        {
            // Every other detected or forced language, including English, reads the English
            // section.
            desiredLanguage = "English";
        }

        // Expects a root languages element holding language elements with a name attribute, each
        // with one child per string. If no language element has the wanted name, node is null and
        // the loop below throws.
        XmlNode node = xml.SelectSingleNode("/languages/language[@name = '" + desiredLanguage + "']");   //xpath query to find the selected language

        // Every child node is taken as an entry, so each must be an element carrying an id
        // attribute. InnerText keeps all text inside it, nested elements included.
        foreach(XmlNode child in node.ChildNodes)
        {
            // The id is translated through the map. An id absent from
            // FillXmlIdsToLocalizableElementIds throws KeyNotFoundException, and two entries with
            // the same id in one language throw ArgumentException.
            localizedElements.Add(xmlIdsToLocalizeableElementIds[child.Attributes.GetNamedItem("id").Value],child.InnerText);
        }
    }

    /// <summary>
    /// Returns the stored string for the current language, or an empty string when the id has no
    /// entry, either because the XML lacks it or because Start has not run yet. LocalizationManager
    /// skips elements whose value is empty, so a missing key leaves the UI's authored text or
    /// sprite unchanged.
    /// </summary>
    public string GetLocalizedElement(LocalizableElementId localizableElementId)
    {
        if (!localizedElements.ContainsKey(localizableElementId))
        {
            Debug.Log("Localization Error: key not found in Dictionary: " + localizableElementId);
            return string.Empty;
        }

        // An entry whose XML text was empty is also returned as empty and is treated the same as a
        // missing one.
        return localizedElements[localizableElementId];
    }
}
