using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One bunny tile in the shop.
/// </summary>
public class ShopBunnyController : MonoBehaviour
{
    #region enum
    public enum Category
    {
        FREE,
        SHOP,
        MOUNTAIN,
        BINGO,
        PREMIUM1,
        PREMIUM3,
        PREMIUM4,
        PREMIUM5,
        PREMIUM6,
        PREMIUM7,
        PREMIUM8,
        PREMIUM9,
        PREMIUM13,
        PREMIUM14,
        PREMIUM15,
        PREMIUM16,
        PREMIUM17,
        PREMIUM18,
        PREMIUM19,
    }
    #endregion

    #region Public variables
    public Category category;
    public BunniesManager.BunnyId bunnyId;
    public int carrotPrice;
    public bool locked;
    public bool secret;
    public int mountainUnlockedAt;
    public Image bunnySprite;
    #endregion

    #region Custom getter
    public string BunnyName { get { throw new NotImplementedException("screens"); } }
    public bool IsSelected { get { throw new NotImplementedException("screens"); } set { throw new NotImplementedException("screens"); } }
    #endregion

    #region Public functions
    public void ShowState()
    {
        throw new NotImplementedException("screens");
    }

    public void SelectBunny()
    {
        throw new NotImplementedException("screens");
    }
    #endregion
}
