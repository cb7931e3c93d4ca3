/*
 * Looks up the store product whose id is the monetization bundle identifier followed by
 * ".bundle1", then switches the Android buy buttons between their promo and no-promo variants. The
 * product's localized price is shown only when it can be bought. Show needs the store manager
 * singleton, and without it nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using static UnityEngine.Purchasing.IAPButton;

public class EasterPopupController : MonoBehaviour
{
    [Header("Android")]
    public GameObject buyNowButton_Promo_Android;
    public GameObject buyNowButton_NoPromo_Android;
    public Text bundlePrice_Android;

    [Header("iOS")]
    public GameObject buyNowButton_Promo_iOS;
    public GameObject buyNowButton_NoPromo_iOS;
    public Text oldPrice_iOS;
    public Text newPrice_iOS;

    public void Show()
    {
        IAPButtonStoreManager storeManager = IAPButtonStoreManager.Instance;
        if (storeManager == null) { return; }

        // Both start in the no-offer state, so a product the store does not return is treated like
        // one that cannot be bought.
        bool isOfferAvailable = false;
        string localizedPrice = null;

        Product offerProduct = storeManager.GetProduct(MonetizationManager.Instance.bundleIdentifier + ".bundle1");
        if (offerProduct != null)
        {
            isOfferAvailable = offerProduct.availableToPurchase;
            localizedPrice = offerProduct.metadata.localizedPriceString;
        }

        // Android
        if (isOfferAvailable)
        {
            bundlePrice_Android.text = localizedPrice;
            buyNowButton_Promo_Android.SetActive(true);
            buyNowButton_NoPromo_Android.SetActive (false);
        }
        else
        {
            buyNowButton_Promo_Android.SetActive(false);
            buyNowButton_NoPromo_Android.SetActive (true);
        }
    }
}
