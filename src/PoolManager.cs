using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object pools for the terrain pieces, one per PoolableObjectId, made from the matching
/// WorldManager prefabs. Pieces handed out go under the terrain container; pooled ones wait
/// inactive under this object.
/// </summary>
public class PoolManager : MonoBehaviour
{
    #region Singleton
    private static PoolManager _instance;
    public static PoolManager Instance
    {
        get
        {
            // Lazily finds a GameObject named exactly "PoolManager". Returns null if there is none.
            if (_instance == null)
            {
                var go = GameObject.Find(typeof(PoolManager).Name);
                if (go != null)
                {
                    _instance = go.GetComponent<PoolManager>();
                }
            }
            return _instance;
        }
        private set
        {
            _instance = value;
        }
    }
    #endregion

    #region Private variables
    private readonly Dictionary<PoolableObjectId, Stack<GameObject>> pooledObjects = new Dictionary<PoolableObjectId, Stack<GameObject>>();
    private readonly Dictionary<GameObject, PoolableObjectId> objectsInUse = new Dictionary<GameObject, PoolableObjectId>();
    #endregion

    #region Unity callbacks
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
    #endregion

    #region Public functions
    /// <summary>
    /// Hands out an active piece, reused when one is pooled. Callers place, rotate, scale and tag
    /// it themselves; a reused small carrot is made collectible again.
    /// </summary>
    public GameObject GetPoolableObject(PoolableObjectId id)
    {
        Stack<GameObject> pool = GetPool(id);
        GameObject poolableObject = null;
        // Pieces destroyed while pooled (with a theme change) are skipped.
        while (poolableObject == null && pool.Count > 0)
        {
            poolableObject = pool.Pop();
        }

        if (poolableObject == null)
        {
            poolableObject = Instantiate(GetPrefab(id), WorldManager.Instance.terrainContainer.transform);
        }
        else
        {
            poolableObject.transform.SetParent(WorldManager.Instance.terrainContainer.transform);
            poolableObject.SetActive(true);
            if (id == PoolableObjectId.SmallCarrot)
            {
                Carrot carrot = poolableObject.GetComponent<Carrot>();
                if (carrot != null)
                {
                    carrot.Reset();
                }
            }
        }

        objectsInUse[poolableObject] = id;
        return poolableObject;
    }

    /// <summary>
    /// Takes a piece back: it waits inactive under this object until it is handed out again.
    /// </summary>
    public void PoolObject(GameObject poolableObject, PoolableObjectId id)
    {
        if (poolableObject == null)
        {
            return;
        }

        objectsInUse.Remove(poolableObject);
        poolableObject.SetActive(false);
        poolableObject.transform.SetParent(transform);
        GetPool(id).Push(poolableObject);
    }

    /// <summary>
    /// Takes back every piece handed out, so none is destroyed with the terrain container that
    /// WorldManager.Reset replaces next.
    /// </summary>
    public void Reset()
    {
        foreach (KeyValuePair<GameObject, PoolableObjectId> inUse in new List<KeyValuePair<GameObject, PoolableObjectId>>(objectsInUse))
        {
            PoolObject(inUse.Key, inUse.Value);
        }
    }

    /// <summary>
    /// Drops the pooled copies, so the next pieces come from the prefabs the theme just
    /// recoloured. Pieces in use stay as they are.
    /// </summary>
    public void OnThemeChanged()
    {
        foreach (Stack<GameObject> pool in pooledObjects.Values)
        {
            foreach (GameObject pooledObject in pool)
            {
                Destroy(pooledObject);
            }
            pool.Clear();
        }
    }
    #endregion

    #region Private functions
    private Stack<GameObject> GetPool(PoolableObjectId id)
    {
        Stack<GameObject> pool;
        if (!pooledObjects.TryGetValue(id, out pool))
        {
            pool = new Stack<GameObject>();
            pooledObjects.Add(id, pool);
        }
        return pool;
    }

    private static GameObject GetPrefab(PoolableObjectId id)
    {
        WorldManager world = WorldManager.Instance;
        switch (id)
        {
            case PoolableObjectId.Platform: return world.platformPrefab;
            case PoolableObjectId.Bush: return world.bushPrefab;
            case PoolableObjectId.Grass1: return world.grass1Prefab;
            case PoolableObjectId.Grass2: return world.grass2Prefab;
            case PoolableObjectId.SmallDirtPatch: return world.smallDirtPatchPrefab;
            case PoolableObjectId.BigDirtPatch: return world.bigDirtPatchPrefab;
            case PoolableObjectId.SmallCarrot: return world.smallCarrotPrefab;
            case PoolableObjectId.Prop: return world.propPrefab;
            case PoolableObjectId.MountainSign: return world.mountainSignPrefab;
            case PoolableObjectId.FlagPole: return world.flagPolePrefab;
            default: throw new ArgumentOutOfRangeException("id", id, null);
        }
    }
    #endregion
}
