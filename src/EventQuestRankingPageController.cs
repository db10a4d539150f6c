/*
 * Result step that shows the distance reached and a ranking list, both taken from
 * BattleEffectModel. On enable it loads the atlas and moves straight on when no BattleEffectModel
 * exists; otherwise it adds one ranking row per entry and registers each row for clicks. A tap on
 * the page advances with GoNext. The quick-skip button also advances, but first stops sound
 * effects and tells the result page controller to enter quick-skip state.
 */
using UnityEngine;

public class EventQuestRankingPageController : QuestResultStepController 
{
    public UILabel crntDistance; 
    public UIGrid rankingGrid; 
    public GameObject rankingBase; 
	public GameObject QuickSkip;
    
    //------------------------------------------------------------------------
    // init
    //------------------------------------------------------------------------
    void Awake()                                    				// Use this for initialization
	{
		// BtnFreeLoot
		if( QuickSkip != null ) 
		{
			RegistUIButton( QuickSkip,"OnQuickSkipClicked", UIButtonMessage.Trigger.OnClick);
		}
	}
    
 	//------------------------------------------------------------------------
	// OnQuickSkipClicked
	//------------------------------------------------------------------------
	public void OnQuickSkipClicked()    					// QuickSkipボタンが押された
	{
		Singleton<SoundManager>.Instance.StopSE(); 
		// DontRequireReceiver means no error is raised if the result page has no SetQuickSkipState
		// handler.
		resultPageController.SendMessage("SetQuickSkipState", true, SendMessageOptions.DontRequireReceiver);
		GoNext();
	}

    
    public override void OnClick()
    {
        GoNext();
    }

    public override bool IsSkip()
    {
        bool canSkip = false;
        var battleSelectedModel = BattleSelectedModel.Get();
        // Only SP_QUEST and TOWER_QUEST battles keep this step; every other battle type reports it
        // as skippable.
        if (battleSelectedModel.battleType != BattleType.SP_QUEST && battleSelectedModel.battleType != BattleType.TOWER_QUEST)
        {
            canSkip = true;
        }
        return canSkip;
    }
    
    //------------------------------------------------------------------------
    // init data
    //------------------------------------------------------------------------
    void OnEnable() 
    {
        // load atlas
        SetAtlasTexture(); 
        BattleEffectModel battleEffectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>(); 
        if (battleEffectModel == null)
        {
            GoNext();
            // Returning here stops the label and list code below from reading the missing model.
            return;
        }
        crntDistance.text = "到達距離: [ffd11b]" + battleEffectModel.distance + "[-]m"; 
        
        
        // ランキング
        foreach (var ranking in battleEffectModel.rankingData)
        {
            GameObject rankingList = NGUITools.AddChild(rankingGrid.gameObject, rankingBase);
            EventQuestRankingBaseController rankingController = rankingList.GetComponent<EventQuestRankingBaseController>();
            rankingController.model = ranking; 
            rankingController.Init(); 

            rankingList.SetActive(true);
            
            RegistUIButton(rankingList, "OnRankClicked", UIButtonMessage.Trigger.OnClick);

            // 設定が終わったらリポジション
            rankingGrid.Reposition();
        }
    }

    private void OnRankClicked() {}
}
