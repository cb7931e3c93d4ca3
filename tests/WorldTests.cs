using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// The world's helpers as WorldManager calls them: the terrain pools, the terrain meshes and the
/// decorations.
/// </summary>
public class WorldTests : GameTest
{
    [Fact]
    public void RecycledPiecesAreReusedAndResetKeepsThemOutOfTheOldContainer()
    {
        TestGame.Start();
        WorldManager world = WorldManager.Instance;
        world.Reset();
        world.GenerateMountain(false);
        List<GameObject> firstPlatforms = world.Landforms[0].Platforms.ToList();
        Assert.All(firstPlatforms, p => Assert.Same(world.terrainContainer.transform, p.transform.parent));

        world.Landforms[0].Recycle();
        Assert.All(firstPlatforms, p => Assert.False(p.activeSelf));
        world.GenerateMountain(false);
        Assert.Contains(world.Landforms[1].Platforms, p => firstPlatforms.Contains(p));

        List<GameObject> inUse = world.Landforms[1].Platforms.ToList();
        world.Reset();
        Engine.RunFrames(1);
        Assert.All(inUse, p => Assert.True(p != null && !p.activeSelf && p.transform.parent == PoolManager.Instance.transform));

        // A theme change drops the pooled copies; the next piece comes from the recoloured prefab.
        world.OnThemeChanged();
        Engine.RunFrames(1);
        Assert.All(inUse, p => Assert.True(p == null));
        Assert.DoesNotContain(PoolManager.Instance.GetPoolableObject(PoolableObjectId.Platform), inUse);
    }

    [Fact]
    public void ALandformsTerrainIsFiveLayersInTheThemesColours()
    {
        TestGame.Start();
        WorldManager world = WorldManager.Instance;
        world.Reset();
        world.GenerateMountain(false);
        Landform mountain = world.Landforms[0];
        Theme theme = ThemeManager.Instance.CurrentTheme;
        Color[] expected = { theme.FirstTerrainColor, theme.SecondTerrainColor, theme.ThirdTerrainColor, theme.FourthTerrainColor, theme.FifthTerrainColor };

        Assert.Equal(5, mountain.Meshes.Count);
        for (int layer = 0; layer < 5; layer++)
            Assert.All(mountain.Meshes[layer].Single().colors, c => Assert.Equal(expected[layer], c));
        Mesh baseLayer = mountain.Meshes[4].Single();
        Assert.Equal(TerrainIllustrator.Instance.CAMERA_BOTTOM_LIMIT, baseLayer.vertices.Min(v => v.y));
        float peakTop = Landform.GetCornerOfPlatform(mountain.PeakPlatform, PlatformCorner.UpperLeft).y;
        Assert.Equal(peakTop, mountain.Meshes[0].Single().vertices.Max(v => v.y), 3);
        Assert.Equal(5, world.terrainContainer.GetComponentsInChildren<MeshFilter>().Length);
    }

    [Fact]
    public void APropStandsInTheClearingBetweenItsFlatsDecorations()
    {
        TestGame.Start();
        WorldManager world = WorldManager.Instance;
        // A first mountain, left of x 0, with a prop on a flat whose right half holds several plants.
        Random.InitState(5);
        world.Reset();
        world.GenerateMountain(false);
        Landform mountain = world.Landforms[0];
        List<GameObject> plants = mountain.Bushes.Concat(mountain.Grass1s).Concat(mountain.Grass2s).ToList();

        Assert.NotEmpty(mountain.Props);
        // The clearing spans at least the 0.75 kept free on each side of the flat's middle.
        foreach (GameObject prop in mountain.Props)
            Assert.All(plants, plant => Assert.True(System.Math.Abs(plant.transform.position.x - prop.transform.position.x) > 0.75f));
    }
}
