/*
 * Shows one row of a ranking list from the RankingListModel in rankerData, which must be assigned
 * before Init is called. Init picks either a rank badge sprite or a numeric rank label, then fills
 * in the name, score, combo, user rank sprite and unit icon. A click anywhere on the row's own
 * GameObject raises OnClicked with the same rankerData.
 */
using UnityEngine;
using System;

public class RankingUnitBaseController : UIControllerBase
{
    ///////////////////////////////////////////////////////////////////////////////////////////////
    //  Definition
    ///////////////////////////////////////////////////////////////////////////////////////////////
    
    ///////////////////////////////////////////////////////////////////////////////////////////////
    //  Delegate
    ///////////////////////////////////////////////////////////////////////////////////////////////

    ///////////////////////////////////////////////////////////////////////////////////////////////
    //  Variable
    ///////////////////////////////////////////////////////////////////////////////////////////////
    // Prefab
    public GameObject rankSpriteObj   = null;
    public UISprite rankSprite  = null;

    public GameObject rankLabelObj    = null;
    public UILabel rankLabel    = null;
           
    // Sprite
    public UISprite userRankSprite = null;
 
    // Label
    public UILabel nameLabel      = null;
    public UILabel comboLabel     = null;
    public UILabel scoreLabel     = null;
    public UILabel loginTimeLabel = null;
    public UILabel userRankLabel  = null;

    // Texture
    public UITexture unitTexture = null;


    ///////////////////////////////////////////////////////////////////////////////////////////////
    //  Properties
    ///////////////////////////////////////////////////////////////////////////////////////////////
    public RankingListModel rankerData
    {
        get;
        set;
    }
    
    /// <summary>
    /// Raised by OnUnitClicked with rankerData as it is at click time; with no subscribers the
    /// click is ignored.
    /// </summary>
    public event System.Action<RankingListModel> OnClicked;

    //=============================================================================================
    //  Private Functions
    //=============================================================================================
    private void Awake()
    {
        // The handler is registered by method name, so OnUnitClicked must keep exactly that name.
        RegistUIButton(
            gameObject,
            "OnUnitClicked",
            UIButtonMessage.Trigger.OnClick
            );
    }

    private void OnUnitClicked()
    {
        if (OnClicked != null)
        {
            OnClicked(rankerData);
        }
    }
    //=============================================================================================
    //  Public Functions
    //=============================================================================================
    public void Init()
    {    
        // Without data nothing is filled in and only a warning is logged.
        if (rankerData !=  null)
        {
            // Rank部のSpriteとLabel切り替え
            if (rankSpriteObj != null && rankerData.ranking <= 5)
            {
                // Ranks of 5 or less use a badge sprite, e.g. ranking 3 gives the sprite name
                // img_rank03.
                string spriteName = "img_rank0" + rankerData.ranking.ToString();
                rankSprite.spriteName = spriteName;
                rankSpriteObj.SetActive(true);
            }
            else
            {
                // Ranks above 5, or rows without a badge object, show the rank as text instead.
                rankLabel.text = rankerData.ranking.ToString();
                rankLabelObj.SetActive(true);
            } 
            // The label text is set in either branch; only which object gets activated depends on
            // the rank.
            rankLabel.text = rankerData.ranking.ToString();

            // Label
            nameLabel.text  = rankerData.userName ;
            scoreLabel.text = rankerData.score.ToString();

            // Sprite
            userRankSprite.spriteName = "icon_rank_" + rankerData.rank;
            comboLabel.text = rankerData.combo.ToString();

            // Texture
            DrawTexture();
        }
        else
        {
            Debug.LogWarning("Not found unitData.");
        }
    }

    //-----------------------------------------------------------------------
    /// <summary>テクスチャを描画</summary>
    private void DrawTexture()
    {
        // Rows without a texture slot skip the unit icon entirely.
        if (unitTexture != null)
        {
            // The icon is looked up in the unit/icon group with ".png" appended, e.g. unitImg 1001
            // looks up 1001.png.
            TextureModel _iconTextureModel = TextureListModel.GetTextureModel("unit/icon", rankerData.unitImg + ".png");
            unitTexture.mainTexture = _iconTextureModel.Texture;
            unitTexture.enabled = true;
        }
    }
}
