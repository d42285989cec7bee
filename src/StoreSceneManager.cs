/*
 * Shows the in-game shop as a slide-in panel. Entering records the screen to return to and builds
 * one product entry per listed building index, but only on the first entry. Every entry then
 * refreshes all products and the ad-removal price. Purchases and restores are handed to the shared
 * purchaser, and SetPurchasedNoAds locks the ad-removal button once it is bought. ExitScene
 * switches back to the recorded screen before the slide-out finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using ELDETEC;

public class StoreSceneManager : SingletonMonoBehaviour<StoreSceneManager> {
    [SerializeField]
    protected SlideInSceneObjController sceneObj;
    [SerializeField]
    protected GameObject storeProductPrehab;
    [SerializeField]
    protected RectTransform scrollViewContentsRoot;
    [SerializeField]
    protected RectTransform productsRoot;
    [SerializeField]
    protected Button noAdsButton;
    [SerializeField]
    protected Button restoreNoAdsButton;
    [SerializeField]
    protected Text noAdsPriceText;
    [SerializeField]
    protected SlideNumberEffectController diamondText;

    /// <summary>
    /// Each value is an index into BuildingData.Datas; array order sets the display order, and the
    /// array length sizes the scroll content.
    /// </summary>
    protected int[] productIds = {40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 64, 65, 66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 52, 53, 54, 55, 56, 57, 58, 59, 60, 61, 62, 63};

    /// <summary>
    /// Per instance, so the product entries are instantiated once per scene load no matter how often
    /// the shop is opened.
    /// </summary>
    protected bool isLoaded = false;

    protected StoreProductController[] productCtrls;

    private EScene prevScene;


    protected void Start () {
        // Enabled only long enough for Init to run on an active object, then hidden until
        // EnterScene.
        sceneObj.gameObject.SetActive (true);
        sceneObj.Init (false, false, false);
        sceneObj.gameObject.SetActive (false);
    }

    public void UpdateNumDiamondOnStore () {
        diamondText.SlideToNumber (GameVariables.Instance.NumDiamond);
    }

    [ContextMenu("EnterScene")]
    public void EnterScene () {
        // Captured before ChangeScene overwrites the current scene, so ExitScene can return to
        // wherever the shop was opened from.
        prevScene = SystemManager.Instance.CurrScene;
        SystemManager.Instance.ChangeScene (EScene.store);

        sceneObj.gameObject.SetActive (true);
        diamondText.SetNumber (GameVariables.Instance.NumDiamond);
        SoundManager.Instance.PlaySe ("click");

        if (!isLoaded) {
            var tHeight = productsRoot.sizeDelta;
            // Height grows with the product count: 36 ids give 500 + 800 × 12 = 10100.
            tHeight.y = 500f + 800f * (productIds.Length / 3f);
            productsRoot.sizeDelta = tHeight;
            scrollViewContentsRoot.sizeDelta = tHeight;

            productCtrls = new StoreProductController[productIds.Length];
            for ( int i = 0 ; i < productIds.Length ; i++ ) {
                var index = productIds [i];
                var data = BuildingData.Datas [index];

                var storeProductCtrl = Instantiate (storeProductPrehab, productsRoot).GetComponent<StoreProductController> ();
                storeProductCtrl.Init (data);

                productCtrls [i] = storeProductCtrl;
            }

            isLoaded = true;
        }
        InvalidateAllProducts ();

        sceneObj.SlideIn ();
    }

    [ContextMenu("ExitScene")]
    public void ExitScene () {
        SystemManager.Instance.ChangeScene (prevScene);
        SoundManager.Instance.PlaySe ("rotate");

        // The scene state changes at once; the object is deactivated only when the slide-out tween
        // completes.
        sceneObj.SlideOut ().OnComplete (() => {
            sceneObj.gameObject.SetActive (false);
        });
    }


    public void BackButtonCallback () {
        ExitScene ();
    }

    public void InvalidateAllProducts () {
        for ( int i = 0 ; i < productIds.Length ; i++ ) {
            productCtrls [i].Invalidate ();
        }

        // Either lock the ad-removal button as bought or show the purchaser's current price for
        // it.
        if (GameVariables.Instance.IsPurchasedNoAdsAndTwice)
        {
            SetPurchasedNoAds();
        }
        else
        {
            noAdsPriceText.text = SystemManager.Instance.GetPurchaser().GetProductPrice(EStoreProduct.noAds).ToString();
        }

        restoreNoAdsButton.gameObject.SetActive(false);
    }


    public void PurchaseNoAd () {
        SoundManager.Instance.PlaySe("click");
        SystemManager.Instance.GetPurchaser().Buy(EStoreProduct.noAds);
    }

    public void RestorePurchases()
    {
        SoundManager.Instance.PlaySe("click");
        SystemManager.Instance.GetPurchaser().RestorePurchases();
    }

    public void SetPurchasedNoAds () {
        noAdsPriceText.text = TranslateManager.Instance.GetText("2000");
        noAdsButton.interactable = false;
        restoreNoAdsButton.gameObject.SetActive(false);
    }
}
