using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One bunny tile in the shop. Clicking it selects an owned bunny, or opens the popup of its
/// category (buy, unlock at a mountain, bingo, premium) for one not owned.
/// </summary>
public class ShopBunnyController : MonoBehaviour
{
    #region enum
    /// <summary>
    /// In the order of BunniesUIController.ShowPopup's cases; the numbers of the premium members are
    /// those of their IAP products.
    /// </summary>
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
    public GameObject lockIcon;
    public GameObject selectedFrame;
    #endregion

    #region Private variables
    private bool isSelected;
    #endregion

    #region Custom getter
    /// <summary>
    /// The bunny's localized name.
    /// </summary>
    public string BunnyName { get { return BunniesManager.Instance.GetBunny(bunnyId).BunnyName; } }

    public bool IsSelected
    {
        get { return isSelected; }
        set
        {
            isSelected = value;
            selectedFrame.SetActive(value);
        }
    }
    #endregion

    #region Public functions
    /// <summary>
    /// An owned bunny shows itself; one not owned shows the lock, and a secret one hides behind the
    /// shop's hidden sprite until it is won.
    /// </summary>
    public void ShowState()
    {
        Bunny bunny = BunniesManager.Instance.GetBunny(bunnyId);
        bool isOwned = bunny.IsOwned;

        bunnySprite.sprite = !isOwned && secret ? UIManager.Instance.bunniesUI.hiddenSprite : bunny.sprite;
        lockIcon.SetActive(!isOwned);
        IsSelected = isOwned && BunniesManager.Instance.SelectedBunnyId == bunnyId;
    }

    public void SelectBunny()
    {
        BunniesManager.Instance.SelectBunny(bunnyId);
        UIManager.Instance.bunniesUI.DeselectShopBunnies();
        IsSelected = true;
    }

    /// <summary>
    /// The tile's button.
    /// </summary>
    public void OnClick()
    {
        UIManager.Instance.bunniesUI.OnBunnyClick(this);

        if (BunniesManager.Instance.GetBunny(bunnyId).IsOwned)
        {
            SelectBunny();
        }
        else
        {
            UIManager.Instance.bunniesUI.ShowPopup(this);
        }
    }
    #endregion
}
