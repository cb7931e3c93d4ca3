/*
 * Keeps the scene's Bunny components indexed by BunnyId and switches which one is active. Awake
 * builds the pool that GetRandomUnownedBunnyId draws from, choosing a premium list by bundle
 * identifier and then appending the shop, mountain and bingo lists, and it fills skinIndices from
 * the bunnies array. Start then re-selects the id stored in PlayerDataManager. The selected id
 * lives only in PlayerDataManager, so SelectedBunnyId and SelectedBunny always read it back from
 * there. Ids with no matching Bunny in the array give null from GetBunny, and the random pick
 * skips them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BunniesManager : MonoBehaviour
{
    public enum BunnyId
    {
        FATBUNNY,
        MANIACBUNNY, BONEBUNNY, FROSTYBUNNY, BOSSBUNNY, PRINCESSBUNNY,
        POOBUNNY, CLOWNBUNNY, BADBUNNY, GHOSTBUNNY, KUNGFUBUNNY, MIMEBUNNY,
        SHINYBUNNY, ROBOBUNNY, SPOOKYBUNNY, ASTROBUNNY, DUMMYBUNNY,
        SHADOWBUNNY, SAUDIGAMERBUNNY,
        RETROBUNNY, ZOMBIEBUNNY, CAVEBUNNY, ALIENBUNNY, GOTHBUNNY,
        GROOVYBUNNY, SIRBUNNY, SAMURAIBUNNY, GLADIATORBUNNY,
        FAKEBUNNY, PIRATEBUNNY, UNICORNBUNNY, PLUMBERBUNNY, PUMPKINBUNNY, SENIORBUNNY,
        FATCATGIRL, FATCATBOY, FATSHIBA,
        CHINESEPRINCESSBUNNY, EMPERORBUNNY, MONKEYKINGBUNNY, MONEYGODBUNNY, VIKINGBUNNY, RUSKIBUNNY, VAMPIREBUNNY, SUPERBUNNY, POLICEBUNNY,
        EASTERBUNNY, CACTUSBUNNY, FARMERBUNNY, CHEFBUNNY, IDOLBUNNY,
    }
    /// <summary>
    /// Assigned in the inspector. Each element's position is its index in skinIndices, and
    /// ToggleBunny cycles through the bunnies in this order.
    /// </summary>
    public Bunny[] bunnies;

    /// <summary>
    /// When no instance is set yet, this falls back to finding a GameObject named exactly
    /// "BunniesManager". It returns null if no such object exists.
    /// </summary>
    private static BunniesManager _instance; public static BunniesManager Instance { get { if (_instance == null) { GameObject go = GameObject.Find(typeof(BunniesManager).Name); if (go != null) { _instance = go.GetComponent<BunniesManager>(); } } return _instance; } private set { _instance = value; } }

    List<BunnyId> PremiumBunnies_VelveZo = new List<BunnyId>()
    {
        BunnyId.GROOVYBUNNY, BunnyId.FARMERBUNNY, BunnyId.VIKINGBUNNY, BunnyId.POLICEBUNNY, BunnyId.VAMPIREBUNNY,
        BunnyId.SUPERBUNNY, BunnyId.CHEFBUNNY, BunnyId.CACTUSBUNNY, BunnyId.IDOLBUNNY,  BunnyId.FATSHIBA,
        BunnyId.FATCATGIRL, BunnyId.FATCATBOY, BunnyId.EASTERBUNNY
    };

    List<BunnyId> PremiumBunnies_DORSALIO = new List<BunnyId>()
    {
        BunnyId.GROOVYBUNNY, BunnyId.VIKINGBUNNY, BunnyId.POLICEBUNNY, BunnyId.VAMPIREBUNNY,
        BunnyId.SUPERBUNNY, BunnyId.CACTUSBUNNY, 
        BunnyId.CHINESEPRINCESSBUNNY, BunnyId.EMPERORBUNNY, BunnyId.MONEYGODBUNNY, BunnyId.MONKEYKINGBUNNY,
        BunnyId.FATSHIBA, BunnyId.FATCATGIRL, BunnyId.FATCATBOY, BunnyId.EASTERBUNNY
    };

    List<BunnyId> PremiumBunnies_Calmero = new List<BunnyId>()
    {
        BunnyId.GROOVYBUNNY, BunnyId.FARMERBUNNY, BunnyId.VIKINGBUNNY, BunnyId.POLICEBUNNY, BunnyId.VAMPIREBUNNY,
        BunnyId.SUPERBUNNY, BunnyId.CHEFBUNNY, BunnyId.CACTUSBUNNY, BunnyId.IDOLBUNNY,  BunnyId.FATSHIBA,
        BunnyId.FATCATGIRL, BunnyId.FATCATBOY, BunnyId.EASTERBUNNY
    };

    List<BunnyId> ShopBunnies = new List<BunnyId>()
    {
        BunnyId.SPOOKYBUNNY, BunnyId.POOBUNNY, BunnyId.SHINYBUNNY, BunnyId.RETROBUNNY, BunnyId.GHOSTBUNNY, BunnyId.SENIORBUNNY,
        BunnyId.UNICORNBUNNY, BunnyId.PIRATEBUNNY, BunnyId.FROSTYBUNNY, BunnyId.CAVEBUNNY, BunnyId.PRINCESSBUNNY,
        BunnyId.BOSSBUNNY, BunnyId.GLADIATORBUNNY, BunnyId.ASTROBUNNY, BunnyId.SIRBUNNY
    };

    List<BunnyId> MountainBunnies = new List<BunnyId>()
    {
        BunnyId.MANIACBUNNY, BunnyId.DUMMYBUNNY, BunnyId.CLOWNBUNNY, BunnyId.KUNGFUBUNNY, BunnyId.BADBUNNY, BunnyId.BONEBUNNY
    };

    List<BunnyId> BingoBunnies = new List<BunnyId>()
    {
        BunnyId.ZOMBIEBUNNY, BunnyId.ALIENBUNNY, BunnyId.MIMEBUNNY, BunnyId.SAMURAIBUNNY,
        BunnyId.ROBOBUNNY, BunnyId.GOTHBUNNY
    };

    /// <summary>
    /// Filled once in Awake. A bundle identifier that matches no case adds no premium ids, which
    /// leaves only the shop, mountain and bingo entries.
    /// </summary>
    public List<BunnyId> RandomBunnies = new List<BunnyId>();

    /// <summary>
    /// Maps each bunnyId to its position in the bunnies array. If an id appears twice in the array,
    /// Dictionary.Add throws in LoadBunnies.
    /// </summary>
    Dictionary<BunnyId, int> skinIndices = new Dictionary<BunnyId, int>();

    public BunnyId SelectedBunnyId
    {
        get { return PlayerDataManager.Instance.SelectedBunnyId; }
    }

    public Bunny SelectedBunny
    {
        get { return GetBunny(PlayerDataManager.Instance.SelectedBunnyId); }
    }

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        switch (MonetizationManager.Instance.bundleIdentifier)
        {
            case "com.dorsalio.bunny":
                RandomBunnies.AddRange(PremiumBunnies_DORSALIO);
                break;
            case "com.calmero.fatbunny":
                RandomBunnies.AddRange(PremiumBunnies_Calmero);
                break;
            case "com.velvezo.fatbunny":
                RandomBunnies.AddRange(PremiumBunnies_VelveZo);
                break;
        }

        RandomBunnies.AddRange(ShopBunnies);
        RandomBunnies.AddRange(MountainBunnies);
        RandomBunnies.AddRange(BingoBunnies);

        LoadBunnies();
    }

    void Start()
    {
        SelectBunny(SelectedBunnyId);
    }

    public void SelectBunny(BunnyId id)
    {
        // The id is stored first because SelectedBunny reads it back from PlayerDataManager. The
        // id needs a Bunny in the array, since SelectedBunny is dereferenced right after.
        PlayerDataManager.Instance.SelectedBunnyId = id;
        // Every bunny is disabled before the chosen one is enabled, which leaves exactly one
        // enabled.
        DisableAllBunnies();
        SelectedBunny.Enable();
        ThemeManager.Instance.OnNewBunnySelected();
    }

    public void ToggleBunny()
    {
        // Steps to the next bunny in the bunnies array, wrapping from the last to the first, so only
        // ids that have a scene Bunny are selected.
        int index;
        // An id missing from skinIndices leaves index at 0, so the toggle lands on bunnies[1].
        // With five bunnies and index 4, (4 + 1) % 5 gives 0, wrapping to the first.
        skinIndices.TryGetValue(SelectedBunnyId, out index);
        BunnyId nextId = bunnies[(index + 1) % bunnies.Length].bunnyId;
        SelectBunny(nextId);
    }

    public Bunny GetBunny(BunnyId id)
    {
        int index;
        bool hasId = skinIndices.TryGetValue(id, out index);
        if (!hasId)
        {
            return null;
        }

        return bunnies[index];
    }

    public void MuteBunnies()
    {
        foreach (Bunny bunny in bunnies)
        {
            bunny.Mute();
        }
    }

    public void UnMuteBunnies()
    {
        foreach (Bunny bunny in bunnies)
        {
            bunny.UnMute();
        }
    }

    void DisableAllBunnies()
    {
        foreach (Bunny bunny in bunnies)
        {
            bunny.Disable();
        }
    }

    void LoadBunnies()
    {
        for (int i = 0; i < bunnies.Length; i++)
        {
            Bunny bunny = bunnies[i];
            skinIndices.Add(bunny.bunnyId, i);
        }
    }

    /// <summary>
    /// Draws candidates from RandomBunnies without replacement and returns the first one that is
    /// unowned and has a scene Bunny. It returns defaultBunny when the pool is empty or every
    /// candidate fails.
    /// </summary>
    public BunnyId GetRandomUnownedBunnyId(BunnyId defaultBunny = BunnyId.FATBUNNY)
    {
        Array bunnyArray = RandomBunnies.ToArray();
        List<int> bunnyIndexes = new List<int>();

        for (int i = 0; i < bunnyArray.Length; i++)
        {
            bunnyIndexes.Add(i);
        }

        while (bunnyIndexes.Count != 0)
        {
            // Random.Range with int bounds excludes the maximum, so every remaining position can
            // be picked and none beyond the end.
            int index = bunnyIndexes[UnityEngine.Random.Range(0, bunnyIndexes.Count)];
            BunnyId result = (BunnyId)bunnyArray.GetValue(index);

            if (!PlayerDataManager.Instance.GetBunnyOwnership(result) && GetBunny(result) != null)
            {
                return result;
            }
            // Remove deletes by value, not by position. Because each stored index is unique, this
            // drops exactly the one just tried: from [0, 1, 2], trying index 1 leaves [0, 2].
            bunnyIndexes.Remove(index);
        }

        return defaultBunny;
    }

    public List<BunnyId> GetListOfOwnedBunnies()
    {
        // Scans every enum value, including ids with no Bunny in the scene. The 30 is only the
        // starting capacity; the list grows past it.
        List<BunnyId> ownedBunnies = new List<BunnyId>(30);

        Array bunnyArray = System.Enum.GetValues(typeof(BunnyId));
        for (int i = 0; i < bunnyArray.Length; i++)
        {
            BunnyId bunnyId = (BunnyId)bunnyArray.GetValue(i);
            if (PlayerDataManager.Instance.GetBunnyOwnership(bunnyId))
            {
                ownedBunnies.Add(bunnyId);
            }
        }

        return ownedBunnies;
    }

    /// <summary>
    /// Counts with the same ownership check as GetListOfOwnedBunnies, without building a list.
    /// </summary>
    public int GetNumOwnedBunnies()
    {
        int numOwnedBunnies = 0;

        Array bunnyArray = System.Enum.GetValues(typeof(BunnyId));
        for (int i = 0; i < bunnyArray.Length; i++)
        {
            BunnyId bunnyId = (BunnyId)bunnyArray.GetValue(i);
            if (PlayerDataManager.Instance.GetBunnyOwnership(bunnyId))
            {
                numOwnedBunnies++;
            }
        }

        return numOwnedBunnies;
    }
}
