/*
 * Checks that selecting a bunny sets the current theme and pushes its colours into the sky
 * material, starting platform and far mountains, and that switching bunnies changes them again.
 */
using UnityEngine;
using Xunit;
using BunnyId = BunniesManager.BunnyId;

/// <summary>
/// A bunny's theme, read from the theme database, dresses the scene when the bunny is selected.
/// </summary>
public class ThemeTests : GameTest
{
    [Fact]
    public void SelectingABunnyAppliesItsThemeFromTheDatabase()
    {
        TestGame.Start();
        ThemeManager themes = ThemeManager.Instance;
        // Only the first far mountain layer is sampled.
        SpriteRenderer farMountains = BackgroundMountainsManager.Instance.farMountainLayers[0];

        BunniesManager.Instance.SelectBunny(BunnyId.FROSTYBUNNY);
        // Kept so its colours can be compared after the next selection.
        Theme frosty = themes.CurrentTheme;
        Assert.Equal(ThemeId.Frosty, frosty.Id);
        Assert.Equal(frosty.PrimarySkyColor, themes.skyMaterial.GetColor("_PrimaryColor"));
        Assert.Equal(frosty.SecondTerrainColor, themes.startingPlatformBaseRenderer.color);
        Assert.Equal(frosty.PrimaryFarMountainColor, farMountains.color);

        BunniesManager.Instance.SelectBunny(BunnyId.FATBUNNY);
        Assert.Equal(ThemeId.Default, themes.CurrentTheme.Id);
        // Only inequality is asserted, so the default theme's own mountain colour is not pinned
        // here.
        Assert.NotEqual(frosty.PrimaryFarMountainColor, farMountains.color);
    }
}
