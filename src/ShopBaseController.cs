/*
 * Builds one shop product tile from a ProductListModel and tracks which popup a purchase should
 * open. Init runs lazily from Update on the first frame after the object is enabled, because
 * OnDisable clears _init. It sets the background and ribbon, up to one detail row per item, the
 * title, prices and discount, the purchase limit and the end date. It also decides between Pack,
 * Error or an unchanged popupType. The purchase button forwards clicks through onPurchaseClicked.
 * DecrementPurchaseLimit, UpdatePopUpType and UnregistPurchaseButton then adjust the counter,
 * popupType and button state without rebuilding the tile.
 */
using UnityEngine;


public class ShopBaseController : UIControllerBase {
    ///////////////////////////////////////////////////////////////////////////////////////////////
    //  Definition
    ///////////////////////////////////////////////////////////////////////////////////////////////

    ///////////////////////////////////////////////////////////////////////////////////////////////
    //  Delegate
    ///////////////////////////////////////////////////////////////////////////////////////////////
    public delegate void OnPurchaseButtonClicked(GameObject sender);

    ///////////////////////////////////////////////////////////////////////////////////////////////
    //  Event
    ///////////////////////////////////////////////////////////////////////////////////////////////
    public event OnPurchaseButtonClicked onPurchaseClicked;

    ///////////////////////////////////////////////////////////////////////////////////////////////
    //  Variable
    ///////////////////////////////////////////////////////////////////////////////////////////////
    public GameObject[] ListBackground;
    public GameObject[] RibbonIcon;
    public GameObject PurchaseButton;
    public GameObject OffIcon;
    public GameObject ItemDetail;
    public GameObject[] ItemDetailList;
    public GameObject[] ItemDetailNumList;
    public GameObject[] ItemDetailIconList;
    public UITexture ItemIconTexture;
    public UILabel OffLabel;
    public UILabel TitleLabel;
    public UILabel NormalPriceLabel;
    public UILabel SalePriceLabel;
    public UILabel NumLabel;
    public UILabel LimitLabel;
    public UILabel ItemDetailLabel;
    
    /// <summary>
    /// Cleared by OnDisable so the tile is rebuilt after every re-enable; being public, it can also
    /// be reset from outside to force a rebuild.
    /// </summary>
    public bool _init = false;
    public bool  isPurchaseLimit = false;
    /// <summary>
    /// Remaining purchase count behind NumLabel; it only matters while isPurchaseLimit is true.
    /// </summary>
    private int purchaseLimit = 0;
    public int[] _itemNumList;
    public ProductListModel model;

    /// <summary>
    /// Init sets Pack or Error only in some cases; otherwise this keeps its previous or default
    /// value.
    /// </summary>
    public ShopPageController.PopupType popupType;
    /// <summary>
    /// Holds the popup text and is only meaningful when popupType is Error.
    /// </summary>
    public string errorPopUpMessage = string.Empty;

    private void Awake()
    {
        if (PurchaseButton != null)
        {
            // Registered by method name, so OnPurchaseButClicked must keep that exact name.
            RegistUIButton(
                PurchaseButton,
                "OnPurchaseButClicked",
                UIButtonMessage.Trigger.OnClick
            );
        }
    }

    // Functions
    private void Update()
    {
        // Deferring Init to Update lets the model be assigned after the component is created; it
        // is applied on the next frame.
        if (!_init)
        {
            Init();   
        }
    }
    
    private void OnDisable()
    {
        _init = false;
    }
    
    private void Init()
    {        
        // With no model, _init still becomes true at the end, so a model assigned later is not
        // shown until the object is disabled and enabled again or _init is reset.
        if (model !=  null)
        {
            //背景フレーム設定
            if(ListBackground[model.backgroundType] != null)
            {
                // backgroundType indexes ListBackground directly; index 0 is the default frame and
                // is hidden when another frame is chosen.
                ListBackground[model.backgroundType].SetActive(true);
                if(model.backgroundType != 0)
                {
                    ListBackground[0].SetActive(false);
                }
            }
            //リボン設定
            if(RibbonIcon[model.ribbonType] != null)
            {
                // ribbonType likewise indexes RibbonIcon; other ribbons are not hidden here.
                RibbonIcon[model.ribbonType].SetActive(true);
            }
            // item情報設定
            bool isSummonstone = false;
            _itemNumList = new int[4]{0,0,0,0};
            // Each item fills the detail row at the same index, so the item list must not be
            // longer than the three detail arrays.
            for (int i = 0; i < model.marketPointItemList.Length; ++i) 
            {
                MarketPointItemListModel itemModel = model.marketPointItemList[i];
                
                // For example, num 5 is shown as ×5.
                ItemDetailNumList[i].GetComponent<UILabel>().text = string.Format("×{0}",itemModel.num);

                TextureModel itemIconTextureModel = TextureListModel.GetTextureModel("item/icon", itemModel.icon + ".png");

                if(itemIconTextureModel != null)
                {
                    ItemDetailIconList[i].GetComponent<UITexture>().mainTexture = itemIconTextureModel.Texture;
                }

                ItemDetailList[i].SetActive(true);

                // Type ids 3, 10 and 11 count as summon stones for the title rule below;
                // UpdatePopUpType also leaves these ids unchanged.
                if (itemModel.typeId == 3 || itemModel.typeId == 10 || itemModel.typeId == 11) 
                {
                    isSummonstone = true;        
                }
            }
            // Icon情報設定
            TextureModel iconTextureModel = TextureListModel.GetTextureModel("item", model.img);

            // If no texture is found, ItemIconTexture keeps whatever it showed before.
            if (iconTextureModel != null)
            {
                Texture2D iconTexture = iconTextureModel.Texture;
                ItemIconTexture.mainTexture = iconTexture;
            }
            //TitleLabel情報設置
            string titleString = model.title;
            // A single summon-stone item replaces the title with a count in NGUI colour markup,
            // e.g. num 50 shows 50 in the highlight colour.
            if (model.marketPointItemList.Length == 1 && isSummonstone) 
            {
                     titleString = string.Format("召喚石[ffd11b]{0}[-]個",model.marketPointItemList[0].num);
            }
            TitleLabel.text = titleString;

            // Label情報設定
            if(model.point > model.price){
                // When point exceeds price, point is shown as the normal price and price as the
                // sale price.
                SalePriceLabel.text = string.Format("[ffd900]{0}円[-]",model.price);
                NormalPriceLabel.text = string.Format("[FEFFE3]通常{0}円[-]",model.point);
                // The discount uses integer arithmetic: price 800 and point 1000 give 100 -
                // 80000/1000 = 20, and price 333 gives 100 - 333 = 67 after truncation.
                OffLabel.text = string.Format("{0}", 100 - 100 * model.price / model.point);
            }else
            {
                // With no discount, the normal price label and the off badge are hidden.
                SalePriceLabel.text = string.Format("[ffd900]{0}円[-]",model.price);
                NormalPriceLabel.enabled = false;
                OffIcon.SetActive(false);
            }
            
            // More than one item makes the product a pack that shows the detail rows; a single
            // item shows the outline text instead.
            if(model.marketPointItemList.Length > 1)
            {
                ItemDetail.SetActive(true);
                ItemDetailLabel.gameObject.SetActive(false);
                popupType = ShopPageController.PopupType.Pack;
            }
            else
            {
                ItemDetail.SetActive(false);
                ItemDetailLabel.gameObject.SetActive(true);
                ItemDetailLabel.text = model.outline;

                // maxNum 0 means no cap; once nowNum reaches maxNum, the tile switches to an error
                // popup that quotes the maximum.
                if (model.marketPointItemList[0].maxNum != 0 && model.marketPointItemList[0].nowNum >= model.marketPointItemList[0].maxNum)
                {
                    popupType = ShopPageController.PopupType.Error;
                    errorPopUpMessage = string.Format("「{0}」の最大所持数は{1}個です。所持数を減らした後にお買い求めください。",
                                                  model.title, model.marketPointItemList[0].maxNum);
                }
            }
            //購入数設置
            if(model.purchaseLimit > 0)
            {
                // A positive limit turns on the remaining counter; zero or less hides it.
                isPurchaseLimit = true;
                purchaseLimit = model.purchaseLimit;
                NumLabel.text = string.Format("あと{0}個購入可能", model.purchaseLimit);
                NumLabel.gameObject.SetActive(true);
            }
            else
            {
                isPurchaseLimit = false;
                purchaseLimit = 0;
                NumLabel.gameObject.SetActive(false);
            }
            //購入期限
            if(model.releaseEndDate != null && model.releaseEndDate.Length > 0)
            {
                // The end date string is shown as given, without parsing.
                LimitLabel.text = string.Format("{0}まで購入可能", model.releaseEndDate);
                LimitLabel.gameObject.SetActive(true);
            }else
            {
                LimitLabel.gameObject.SetActive(false);
            }
        }
        // Set even when model was null, which stops Update from retrying.
        _init = true;
    }
    //=============================================================================================
    //  Public Functions
    //=============================================================================================
    //-----------------------------------------------------------------------
    /// <summary>購入ボタンタップイベント</summary>
    public void OnPurchaseButClicked()
    {
        if (onPurchaseClicked != null)
        {
            // Sends this tile's GameObject rather than the model, so handlers identify the tile by
            // its sender.
            onPurchaseClicked(gameObject);
        }
    }
    public void UnregistPurchaseButton()
    {
        // Disables the button for this tile: it unregisters the handler, turns off the collider
        // and greys every UISprite under it, including inactive ones.
        UnregistUIButton(PurchaseButton);
        PurchaseButton.collider.enabled = false;

        UISprite[] sps = PurchaseButton.transform.GetComponentsInChildren<UISprite>(true);

        foreach (UISprite sp in sps)
        {
            sp.color = Color.gray;
        }
    }
    //個数表示更新
    public void UpdatePurchaseLimit()
    {
        // Shows the stored count again without changing it; does nothing when no limit applies.
        if (isPurchaseLimit)
        {
            NumLabel.text = string.Format("あと{0}個購入可能", purchaseLimit);
            NumLabel.gameObject.SetActive(true);
        }
    }

    public void UpdatePopUpType()
    {
        // Only single-item products are rechecked; packs keep their current popupType.
        if (model.marketPointItemList.Length == 1)
        {
            MarketPointItemListModel selectItem = model.marketPointItemList[0];

            //スロット解放
            if (selectItem.maxNum != 0)
            {
                // Items with maxNum 0 are not rechecked; types 3, 10 and 11 leave popupType as
                // Init set it.
                switch (selectItem.typeId)
                {
                    case 10:    // スロット数増加アイテム
                    case 11:
                    case 3:    //召喚石のみ    //初回限定が押せない現象
                        
                        break;
                    case 12: // ブートアイテム
                        // Boost items are checked against the live possession count from DataBase,
                        // so an earlier error can return to Normal.
                        BoostItemInfoDataModel boostItems = Singleton<DataBase>.Instance.GetModel<BoostItemInfoDataModel>();
                        if (boostItems != null)
                        {
                            foreach (BoostItemInfoData item in boostItems.boostItemInfoData)
                            {
                                // Stops at the first matching entry; if no entry matches,
                                // popupType is left unchanged.
                                if (item.boostItemMstId == selectItem.objectId)
                                {
                                    if (item.num >= item.possessionLimit)
                                    {
                                        errorPopUpMessage = string.Format("「{0}」の最大所持数は{1}個です。所持数を減らした後にお買い求めください。",
                                                 model.title, item.possessionLimit);

                                        popupType = ShopPageController.PopupType.Error;
                                    }
                                    else
                                    {
                                        popupType = ShopPageController.PopupType.Normal;
                                    }
                                    break;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }   
    //個数表示減少
    public void DecrementPurchaseLimit()
    {
        // Lowers the count by at most one per call and never below zero, e.g. 1 becomes 0 and the
        // label reads 0 remaining.
        if (isPurchaseLimit)
        {
            if (purchaseLimit > 0)
            {
                purchaseLimit --;
                if (purchaseLimit <= 0)
                {
                    purchaseLimit = 0;
                }
                NumLabel.text = string.Format("あと{0}個購入可能", purchaseLimit);
                NumLabel.gameObject.SetActive(true);
            }
        }
                
        // A count of zero switches to the limit-reached error popup; this check runs even when the
        // count was already zero before the call.
        if (isPurchaseLimit)
        {
            if (purchaseLimit <= 0)
            {
                popupType = ShopPageController.PopupType.Error;
                errorPopUpMessage = string.Format("「{0}」の購入可能上限数に達しました。こちらのアイテムをこれ以上お買い求め頂く事はできません。",
                                                           model.title);
            }
        }
    }
}
