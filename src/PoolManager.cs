using System;
using UnityEngine;

/// <summary>
/// Object pools for the terrain pieces, one per PoolableObjectId.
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
    public GameObject GetPoolableObject(PoolableObjectId id)
    {
        throw new NotImplementedException("saved data");
    }

    public void PoolObject(GameObject poolableObject, PoolableObjectId id)
    {
        throw new NotImplementedException("saved data");
    }

    public void Reset()
    {
        throw new NotImplementedException("saved data");
    }

    public void OnThemeChanged()
    {
        throw new NotImplementedException("saved data");
    }
    #endregion
}
