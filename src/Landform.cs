using UnityEngine;
using System;
using System.Collections.Generic;



/// <summary>
/// The abstract class from which all types of Landforms are derived.
/// </summary>
public abstract class Landform
{
    /* CLASS MEMBERS */
    public static readonly float DEFAULT_PLATFORM_LENGTH;
    public static readonly float DEFAULT_PLATFORM_WIDTH;
    public static readonly float INVERSE_DEFAULT_PLATFORM_LENGTH;
    public static readonly float INVERSE_DEFAULT_PLATFORM_WIDTH;

    protected static readonly float BUSH_WIDTH;
    protected static readonly float BUSH_HEIGHT;
    protected static readonly float GRASS1_WIDTH;
    protected static readonly float GRASS1_HEIGHT;
    protected static readonly float GRASS2_WIDTH;
    protected static readonly float GRASS2_HEIGHT;
    protected const float WALL_LENGTH = 20f;                                     // walls are now given a definite length
    protected const float WALL_ANGLE = 90f;                                      // walls stick completely vertically
    /// <summary>
    /// The small carrot rises this far above the platform centre.
    /// </summary>
    protected const float SMALL_CARROT_OFFSET = 0.6745f;                         // The Y distance of the carrots from the anchor
    protected const float BIG_CARROT_OFFSET = 0.806137f;                         // The Y distance of the big carrot from the anchor
    protected const float BUNNY_STARTING_PLATFORM_LENGTH = 30f;                  // the length of the stage on which the bunny starts

    // State.
    protected List<GameObject> platforms;
    protected List<GameObject> bushes;
    protected List<GameObject> grass1s;
    protected List<GameObject> grass2s;
    protected List<GameObject> smallDirtPatches;
    protected List<GameObject> bigDirtPatches;
    protected List<GameObject> smallCarrots;
    protected GameObject  bigCarrot;
    protected List<List<Mesh>> meshes;

    protected List<GameObject> signGrassDecorations;     // grass decorations (for christmas event, chinese new year event etc.)
    protected List<GameObject> props;

    protected Vector3 leftAnchor;     // the left equivalent of the peakAnchor, serves as a stitching point for the Landforms




    /* ABSTRACT PROPERTIES */
    public abstract GameObject StartingPlatform { get; }
    public abstract GameObject EndingPlatform { get; }
    public abstract GameObject PeakPlatform { get; }
    public abstract GameObject RightWall { get; }
    public abstract GameObject LeftWall { get; }





    /* ABSTRACT METHODS */
    public abstract void Generate(bool async);





    /* STATIC CONSTRUCTOR */
    static Landform()
    {
        // The static constructor reads WorldManager.Instance, so the first use of any Landform
        // must come after WorldManager is set.
        GameObject smallCarrotPrefab = WorldManager.Instance.smallCarrotPrefab;
        GameObject bushPrefab = WorldManager.Instance.bushPrefab;
        GameObject grass1Prefab = WorldManager.Instance.grass1Prefab;
        GameObject grass2Prefab = WorldManager.Instance.grass2Prefab;

		Sprite bushSprite = bushPrefab.GetComponent<SpriteRenderer>().sprite;
		Sprite grass1Sprite = grass1Prefab.GetComponent<SpriteRenderer>().sprite;
		Sprite grass2Sprite = grass2Prefab.GetComponent<SpriteRenderer>().sprite;

		BUSH_WIDTH = bushSprite.bounds.size.x;
		BUSH_HEIGHT = bushSprite.bounds.size.y;
		GRASS1_WIDTH = grass1Sprite.bounds.size.x;
		GRASS1_HEIGHT = grass1Sprite.bounds.size.y;
		GRASS2_WIDTH = grass2Sprite.bounds.size.x;
		GRASS2_HEIGHT = grass2Sprite.bounds.size.y;

        GameObject platformPrefab = WorldManager.Instance.platformPrefab;
        BoxCollider2D platformColldier = platformPrefab.GetComponent<BoxCollider2D>();
        // Platform size comes from the prefab's collider, so all scaling assumes a collider length
        // and width that are never zero.
        DEFAULT_PLATFORM_LENGTH = platformColldier.size.x;
        DEFAULT_PLATFORM_WIDTH = platformColldier.size.y;
        // Inverses are cached so scaling a platform uses a multiply, not a divide.
        INVERSE_DEFAULT_PLATFORM_LENGTH = 1f / DEFAULT_PLATFORM_LENGTH;
        INVERSE_DEFAULT_PLATFORM_WIDTH = 1f / DEFAULT_PLATFORM_WIDTH;
    }

    public Landform(Vector3 leftAnchor)
    {
        this.platforms = new List<GameObject>();
        this.bushes = new List<GameObject>();
        this.grass1s = new List<GameObject>();
        this.grass2s = new List<GameObject>();
        this.smallDirtPatches = new List<GameObject>();
        this.bigDirtPatches = new List<GameObject>();
        this.smallCarrots = new List<GameObject>();
        this.meshes = new List<List<Mesh>>();
        this.signGrassDecorations = new List<GameObject>();
        this.props = new List<GameObject>();

        this.leftAnchor = leftAnchor;
    }





    /// <summary>
    /// A landform counts as generated once it holds at least one platform; Recycle does not clear
    /// the lists, so this stays true afterwards.
    /// </summary>
    public bool IsGenerated { get { return platforms.Count == 0 ? false : true; } }

    public Vector3 LeftAnchor { get { return leftAnchor; } }

    /// <summary>
    /// Returns the anchor point of the right wall of the Landform.
    /// </summary>
    public Vector3 RightAnchor { get { return IsGenerated ? GetCornerOfPlatform(RightWall, PlatformCorner.UpperLeft) : Vector3.zero; } }

    public List<GameObject> Platforms { get { return platforms; } }
    public List<GameObject> Bushes { get { return bushes; } }
    public List<GameObject> Grass1s { get { return grass1s; } }
    public List<GameObject> Grass2s { get { return grass2s; } }
    public List<GameObject> SmallDirtPatches { get { return smallDirtPatches; } }
    public List<GameObject> BigDirtPatches { get { return bigDirtPatches; } }
    public List<GameObject> SmallCarrots { get { return smallCarrots; } }
    public List<GameObject> Props { get { return props; } }
    public GameObject BigCarrot { get { return bigCarrot; } }
    public List<List<Mesh>> Meshes
    {
        get { return meshes; }
        set { meshes = value; }
    }





    protected GameObject LastGeneratedPlatform { get { return IsGenerated ? platforms[platforms.Count-1] : null; } }





    /* PUBLIC METHODs */
    public static Vector3 GetCornerOfPlatform(GameObject platform, PlatformCorner corner)
    {
        if (platform == null)
            throw new Exception("Can't pass a null platform to GetCornerOfPlatform().");

        Vector3 platformSize;
        Vector3 platformCornerDistanceFromOrigin;
        float rotationAngle;

        // get platform dimensions
        platformSize = platform.transform.localScale;
        platformCornerDistanceFromOrigin = new Vector3();
        // Half the scaled length and width gives the offset from the centre to a corner before
        // rotation; for example, scale 2 with length 4 gives x = 4.
        platformCornerDistanceFromOrigin.x = platformSize.x * Landform.DEFAULT_PLATFORM_LENGTH * 0.5f;
        platformCornerDistanceFromOrigin.x *= corner == PlatformCorner.LowerLeft || corner == PlatformCorner.UpperLeft ? -1f : 1f;
        platformCornerDistanceFromOrigin.y = platformSize.y * Landform.DEFAULT_PLATFORM_WIDTH * 0.5f;
        platformCornerDistanceFromOrigin.y *= corner == PlatformCorner.LowerLeft || corner == PlatformCorner.LowerRight ? -1f : 1f;

        // rotate platform dimensions by the appropriate angle
        rotationAngle = platform.transform.rotation.eulerAngles.z * MathUtils.DEG_TO_RAD;
        platformCornerDistanceFromOrigin = MathUtils.RotateVectorIn2D(platformCornerDistanceFromOrigin, rotationAngle);

        // add the platform's position as offset to the corner
        return platform.transform.position + platformCornerDistanceFromOrigin;
    }


    /// <summary>
    /// Returns the correctly scaled length of the platform.
    /// </summary>
    /// <param name="platform"> The platform from which the length is to be returned. </param>
    public static float GetLengthOfPlatform(GameObject platform)
    {
        return platform.transform.localScale.x * Landform.DEFAULT_PLATFORM_LENGTH;
    }


    /// <summary>
    /// Corrects for the angles in between 180 and 360 degrees.
    /// </summary>
    /// <returns> The angle in degrees between -180 and 180. </returns>
    public static float GetCorrectedAngleOfSegment(GameObject segment)
    {
        // Euler angles come in 0 to 360, so 350 becomes -10 and downward slopes read as negative.
        float result = segment.transform.rotation.eulerAngles.z;

        if (result > 180f)
        {
            result -= 360f;
        }

        return result;
    }




    /// <summary>
    /// Returns the platform that lies [offset] positions away from the given platform, or null if it's outside the bounds of the landform.
    /// </summary>
    /// <param name="offset"> The number by which the index of the reference platform must be increased. </param>
    public GameObject GetPlatformRelativeToThisPlatform(GameObject referencePlatform, int offset)
    {
        // An unknown reference platform gives index -1, and then null.
        int referencePlatformIndex = platforms.FindIndex(platformToFind => platformToFind == referencePlatform);
        int platformFinalIndex = referencePlatformIndex + offset;

        if (referencePlatformIndex >= 0 && platformFinalIndex >= 0 && platformFinalIndex < platforms.Count)
        {
            return platforms[platformFinalIndex];
        }

        return null;
    }


    /// <summary>
    /// Uproots the big carrot from this Landform.
    /// </summary>
    public void UprootBigCarrot()
    {
        if (bigCarrot != null)
        {
            // The big carrot is instantiated, not pooled, so it is destroyed rather than returned
            // to a pool.
            GameObject.Destroy(bigCarrot);
            bigCarrot = null;
        }
    }


    /// <summary>
    /// Recycles the Landform.
    /// </summary>
    public virtual void Recycle()
    {
        // recycle the platforms
        for (int i = 0; i < platforms.Count; i++)
        {
            // Walls are expected to be in the platform list, so they go back to the pool with the
            // platforms.
            PoolManager.Instance.PoolObject(platforms[i], PoolableObjectId.Platform);
        }

        for (int i = 0; i < bushes.Count; i++)
        {
            PoolManager.Instance.PoolObject(bushes[i], PoolableObjectId.Bush);
        }

        for (int i = 0; i < grass1s.Count; i++)
        {
            PoolManager.Instance.PoolObject(grass1s[i], PoolableObjectId.Grass1);
        }

        for (int i = 0; i < grass2s.Count; i++)
        {
            PoolManager.Instance.PoolObject(grass2s[i], PoolableObjectId.Grass2);
        }

        for (int i = 0; i < smallDirtPatches.Count; i++)
        {
            PoolManager.Instance.PoolObject(smallDirtPatches[i], PoolableObjectId.SmallDirtPatch);
        }

        for (int i = 0; i < bigDirtPatches.Count; i++)
        {
            PoolManager.Instance.PoolObject(bigDirtPatches[i], PoolableObjectId.BigDirtPatch);
        }

        for (int i = 0; i < smallCarrots.Count; i++)
        {
            PoolManager.Instance.PoolObject(smallCarrots[i], PoolableObjectId.SmallCarrot);
        }

        for (int i = 0; i < props.Count; i++)
        {
            PoolManager.Instance.PoolObject(props[i], PoolableObjectId.Prop);
        }
    }


    protected void Illustrate(bool async)
    {
        List<float> terrainPointsX = new List<float>();
        List<float> terrainPointsY = new List<float>();
        Vector3 platformCorner;
        Vector3 wallTopMostPoint;
        float peakPlatformHeight;

        // get platform corners' coordinates
        for (int i = 0; i < platforms.Count; i++)
        {
            // The terrain outline runs through each platform's upper-left corner in list order, so
            // platforms must be stored left to right.
            platformCorner = GetCornerOfPlatform(platforms[i], PlatformCorner.UpperLeft);
            terrainPointsX.Add(platformCorner.x);
            terrainPointsY.Add(platformCorner.y);
        }

        // get wall top most point coordinates
        wallTopMostPoint = GetCornerOfPlatform(RightWall, PlatformCorner.UpperRight);
        terrainPointsX.Add(wallTopMostPoint.x);
        terrainPointsY.Add(wallTopMostPoint.y);

        // get peak platform height
        peakPlatformHeight = GetCornerOfPlatform(PeakPlatform, PlatformCorner.UpperLeft).y;

        // illustrate the landform
        TerrainIllustrator.Instance.IllustrateLandform(this, terrainPointsX.ToArray(), terrainPointsY.ToArray(), peakPlatformHeight, !async);
    }


    protected GameObject PlantCarrot(GameObject platform, bool isSmallCarrot)
    {
        Vector3 platformPosition = platform.transform.position;
        platformPosition.y += isSmallCarrot ? SMALL_CARROT_OFFSET : BIG_CARROT_OFFSET;

        return PlantCarrot(platformPosition, isSmallCarrot);
    }


    protected GameObject PlantCarrot(Vector3 position, bool isSmallCarrot)
    {
        // Small carrots come from the pool, while the big carrot is created new each time.
        GameObject carrot = isSmallCarrot ? PoolManager.Instance.GetPoolableObject(PoolableObjectId.SmallCarrot) : GameObject.Instantiate(WorldManager.Instance.bigCarrotPrefab);

        // set carrot parent
        carrot.transform.parent = WorldManager.Instance.terrainContainer.transform;

        // align carrot z with the terrain container
        position.z = WorldManager.Instance.terrainContainer.transform.position.z;

        carrot.transform.position = position;

        // change the sprite to a random egg sprite when the theme is easter
        if (isSmallCarrot)
        {
            if (ThemeManager.Instance.CurrentTheme.Id == ThemeId.Easter)
            {
                // This relies on the carrot prefab placing its sprite as the first child of the
                // first child.
                carrot.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = WorldManager.Instance.GetRandomEggSprite();
            }

            smallCarrots.Add(carrot);
        }
        else
        {
            bigCarrot = carrot;
        }

        return carrot;
    }


    protected GameObject GeneratePlatform(float length, float angle, Vector3 anchor, PlatformCorner anchoredCorner=PlatformCorner.UpperLeft)
    {
        GameObject platform = PoolManager.Instance.GetPoolableObject(PoolableObjectId.Platform);

        // change platform tag
        platform.tag = angle == 0 ? "FlatTerrain" : "SlopedTerrain";

        // set platform angle
        platform.transform.rotation = Quaternion.Euler(0f, 0f, angle);

        // scale platform
        platform.transform.localScale = new Vector3(length * INVERSE_DEFAULT_PLATFORM_LENGTH, 1f, 1f);
        
        // position platform
        Vector3 posOffset;
        posOffset = new Vector3();
        // The offset moves the centre away from the anchored corner: +half length when anchored on
        // the left, and +half width when anchored on the bottom, then rotated with the platform.
        posOffset.x =  length * 0.5f * (anchoredCorner == PlatformCorner.LowerLeft || anchoredCorner == PlatformCorner.UpperLeft ? 1f : -1f);
        posOffset.y = Landform.DEFAULT_PLATFORM_WIDTH * 0.5f * (anchoredCorner == PlatformCorner.LowerLeft || anchoredCorner == PlatformCorner.LowerRight ? 1f : -1f);
        posOffset = MathUtils.RotateVectorIn2D(posOffset, angle * MathUtils.DEG_TO_RAD);
        platform.transform.position = anchor + posOffset;

        // save this platform
        this.platforms.Add(platform);

        return platform;
    }


    public void OrientProp(SpriteRenderer propSpriteRenderer)
    {
        // Cop bunny
        if (BunniesManager.Instance.SelectedBunnyId == BunniesManager.BunnyId.POLICEBUNNY)
        {
            // if it's a no parking sprite, don't flip it
            if (propSpriteRenderer.sprite.name[0] == 'n')
            {
                propSpriteRenderer.flipX = false;
            }
            // otherwise flip it if it's to the left of the peak anchor
            else
            {
                // Props left of the peak are flipped to face the bunny coming uphill.
                bool faceBunny = propSpriteRenderer.transform.position.x < PeakPlatform.transform.position.x;
                propSpriteRenderer.flipX = faceBunny;
            }
        }
        // other bunnies
        else if (BunniesManager.Instance.SelectedBunny.bunnyId != BunniesManager.BunnyId.SUPERBUNNY && BunniesManager.Instance.SelectedBunny.bunnyId != BunniesManager.BunnyId.IDOLBUNNY)
        {
            bool faceBunny = propSpriteRenderer.transform.position.x < PeakPlatform.transform.position.x;

            // make decos face bunny
            if (!ThemeManager.Instance.CanPropsBeFlipped)
            {
                propSpriteRenderer.flipX = faceBunny;
            }
            // make decos face random direction
            else
            {
                propSpriteRenderer.flipX = UnityEngine.Random.value <= 0.5f;
            }
        }
        // heroes of the carrots
        else
        {
            // Props are never flipped for these two bunnies.
            propSpriteRenderer.flipX = false;
        }
    }


    protected void UntagWalls()
    {
        if (LeftWall != null)
            LeftWall.tag = "Untagged";
        if (RightWall != null)
            RightWall.tag = "Untagged";
    }
}
