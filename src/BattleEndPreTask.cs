/*
 * Prepares the work that runs when a battle ends. The constructor builds the result request from
 * the battle result, encrypts four of its values and clears the stored battle effect and partner
 * models. It then registers a result request whose type string depends on the selected battle
 * type. It also queues the partner data request, a tutorial status update for qualifying story
 * wins, result-screen textures and the result BGM. When the result response arrives,
 * OnReceiveBattleEffect queues the textures it needs; on an error, onErrorReceiveBattleEffect
 * records the header and a category in the shared OnErrorModel.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleEndPreTask : ConnectionTask
{
	public BattleEndPreTask(BattleResultModel battleResult)
	{
        // The selected-battle model decides the request's type string, whether tutorial progress
        // is recorded and which error category is set.
        BattleSelectedModel bsm = BattleSelectedModel.Get();

        // APIパラメータの生成.
		BattleResultReq reqParam = new BattleResultReq(battleResult);
        // Each of these four values is turned into a string and passed through CryptUtility into
        // its matching Enc field; the plain fields are not cleared here.
        reqParam.battleResult.competitionQuestIdEnc = CryptUtility.GetEncryptString(reqParam.battleResult.competitionQuestId.ToString());
        reqParam.battleResult.competitionDistanceEnc = CryptUtility.GetEncryptString(reqParam.battleResult.competitionDistance.ToString());
        reqParam.battleResult.feverEnc = CryptUtility.GetEncryptString(reqParam.battleResult.fever.ToString());
        reqParam.battleResult.enemySubjugationEnc = CryptUtility.GetEncryptString(reqParam.battleResult.enemySubjugation.ToString());

        // バトルエフェクト.
        Singleton<DataBase>.Instance.DeleteModel<BattleEffectModel>();
        // パートナー.
        Singleton<DataBase>.Instance.DeleteModel<BattlePartnerModel>();

        // All five supported branches register the same result request, with OnReceiveBattleEffect
        // as the response handler and onErrorReceiveBattleEffect as the error handler. They differ
        // only in the type string sent: for example, JOIN sends "joint" and DAY_QUEST sends
        // "day_quest".
        switch(bsm.battleType) {
        case BattleType.NORMAL:
			BattleBattleResultRequest normalBrReq = GetData<BattleBattleResultRequest, BattleEffectModel>(OnReceiveBattleEffect);
			normalBrReq.SetData(reqParam);
            normalBrReq.SetBattleType("battle");
            normalBrReq.SetOnError(onErrorReceiveBattleEffect);
            break;
        case BattleType.MASS:
			BattleBattleResultRequest massBrReq = GetData<BattleBattleResultRequest, BattleEffectModel>(OnReceiveBattleEffect);
			massBrReq.SetData(reqParam);
            massBrReq.SetBattleType("mass");
            massBrReq.SetOnError(onErrorReceiveBattleEffect);
            break;
        // Competition results also need the event quest detail atlas, which is registered before
        // the result request.
        case BattleType.COMPETITION:
            {
                List<string> textures = new List<string>();
                textures.Add("Event_Quest_Detail_Page.png");
                AddTextureList("atlas", textures, false);
            }
            BattleBattleResultRequest competitionBrReq = GetData<BattleBattleResultRequest, BattleEffectModel>(OnReceiveBattleEffect);
			competitionBrReq.SetData(reqParam);
            competitionBrReq.SetBattleType("competition");
            competitionBrReq.SetOnError(onErrorReceiveBattleEffect);
            break;
        case BattleType.JOIN:
			BattleBattleResultRequest joinBrReq = GetData<BattleBattleResultRequest, BattleEffectModel>(OnReceiveBattleEffect);
			joinBrReq.SetData(reqParam);
            joinBrReq.SetBattleType("joint");
            joinBrReq.SetOnError(onErrorReceiveBattleEffect);
            break;
        case BattleType.DAY_QUEST:
            BattleBattleResultRequest dayQuestBrReq = GetData<BattleBattleResultRequest, BattleEffectModel>(OnReceiveBattleEffect);
            dayQuestBrReq.SetData(reqParam);
            dayQuestBrReq.SetBattleType("day_quest");
            dayQuestBrReq.SetOnError(onErrorReceiveBattleEffect);
            break;
        // An unsupported type only logs an error, so no result request or result handler is
        // registered here, while the partner request, textures and BGM below are still queued.
        default:
           Debug.LogError("(BattleEndPreTask)未対応バトルタイプ：" + bsm.battleType);
           break;
        }


		// Partner data is requested for every battle type, including unsupported ones, with no
		// response handler.
		GetData<BattleGetBattlePartnerDataRequest, BattlePartnerModel>();

        // チュートリアル進捗APIをリクエストリストに登録
        if (bsm.battleType == BattleType.NORMAL && CurrentQuestIsMainStoryQuest(bsm))
        {
            // Progress is recorded only for a won normal battle in a main-story quest whose step
            // status is 1 or 2. The chain below tests the tutorial stages in order and sets at
            // most one end status: the first whose start check passes.
            if (bsm.questStepStatus == 1 || bsm.questStepStatus == 2)
            {
                if (battleResult != null)
                {
                    if (battleResult.win)
                    {
                        if (TutorialManager.IsSecondQuest())
                        {
                            // Every branch passes the same AddApiRequest callback and differs only
                            // in the end status.
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.SecondQuestEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep22_23BattleStart())
                        {
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step22_23BattleEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep24_26BattleStart())
                        {
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step24_26BattleEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep27_29BattleStart())
                        {
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step27_29BattleEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep30_32BattleStart())
                        {
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step30_32BattleEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep33_34BattleStart())
                        {
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step33_34BattleEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep35_37BattleStart())
                        {
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step35_37BattleEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep38_40BattleStart() && CurrentQuestIsFinalBattleQuest(bsm))
                        {
                            // Only this stage also requires the quest's final step; if that check
                            // fails, evaluation moves on to the later stage checks.
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step38_40BattleEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep42_44BattleStart())
                        {
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step42_44BattleEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep45_47BattleStart())
                        {
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step45_47BattleEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep48_50BattleStart())
                        {
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step48_50BattleEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep51_52BattleStart())
                        {
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step51_52BattleEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep53_55BattleStart())
                        {
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step53_55BattleEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep56_58BattleStart())
                        {
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step56_58BattleEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep59_61BattleStart())
                        {
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step59_61BattleEnd, AddApiRequest);
                        }
                        else if (TutorialManager.IsStep62_64BattleStart())
                        {
                            TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step62_64BattleEnd, AddApiRequest);
                        }
                    }
                }
            }
        }


        if (battleResult != null)
        {
            // Result-screen atlases are queued after a win, and for competition battles after a
            // loss as well; for example, a lost NORMAL battle skips them.
            if ((battleResult.win) || bsm.battleType == BattleType.COMPETITION)
            {
                AddTextureList("atlas",
                    new List<string>()
                    {
                        "quest_result_rank.png",
                        "Item_Img.png",
                        "quest_result_page.png",
                        "unit_base.png",
                        "Unit_Page.png",
                        "quest_result_sns.png",
                    }, false
                );
            }
        }

        // The result BGM bundle is queued for every battle type and outcome.
        AddAssetbundleList("bgm", 
            new List<string>(){"bgm_quest_result"}, false, false
        );
    }

    /// <summary>
    /// Scans the quest list for the current questId and returns true when the selected step equals
    /// that quest's totalStep. Example: questStepId 5 with totalStep 5 is the final step. A null
    /// list or no matching quest gives false.
    /// </summary>
    bool CurrentQuestIsFinalBattleQuest(BattleSelectedModel bsm)
    {
        QuestDataModel[] quests = Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>();

        if (quests != null)
        {
            foreach (QuestDataModel quest in quests)
            {
                if (bsm.questId == quest.questId)
                {
                    if (bsm.questStepId == quest.totalStep)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same scan as CurrentQuestIsFinalBattleQuest, but returns true when the matching quest's type
    /// is Main.
    /// </summary>
    bool CurrentQuestIsMainStoryQuest(BattleSelectedModel bsm)
    {
        QuestDataModel[] quests = Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>();

        if (quests != null)
        {
            foreach (QuestDataModel quest in quests)
            {
                if (bsm.questId == quest.questId)
                {
                    if (quest.eQuestType == EquestType.Main)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Response handler for the result request. It sets needGetApi on the stored unit list when one
    /// exists, then queues every texture named by this response.
    /// </summary>
    private void OnReceiveBattleEffect(BattleEffectModel battleEffect)
    {
        if (Singleton<DataBase>.Instance.GetModel<UnitListModel>() != null)
        {
            Singleton<DataBase>.Instance.GetModel<UnitListModel>().needGetApi = true;
        }

        //シリアルダイアログ
        AddTextureList("atlas",
            new List<string>(){ "Unit_Detail_Page.png" }, false
        );

        //アイコン画像
        List<string> iconTextures = new List<string>();
        List<string> materialTextures = new List<string>();
        // Only item type 1 (a .png under unit/icon) and type 8 (a .jpg under item/material) add
        // textures; other types are ignored. The Contains check keeps each name once, so two drops
        // with unitImg u100 give a single u100.png.
        foreach(var item in battleEffect.obtainedItems)
        {
            if(item.itemType == 1)
            {
                if (!iconTextures.Contains(item.unitImg + ".png"))
                {
                    iconTextures.Add( item.unitImg + ".png");
                }
            }
            else if(item.itemType == 8)
            {
                if (!materialTextures.Contains(item.unitImg + ".jpg"))
                {
                    materialTextures.Add(item.unitImg + ".jpg");
                }
            }
        }

        // Empty lists are skipped for these two folders, unlike the ranking leader list below.
        if (iconTextures.Count > 0)
        {
			AddTextureList( "unit/icon", iconTextures, false);
        }

        if(materialTextures.Count > 0)
        {
            AddTextureList("item/material", materialTextures, false);
        }

        //ランキングリーダー
        List<string> rankLeaders = new List<string>();
        // Leader icons are not deduplicated, and the list is registered even when rankingData is
        // empty.
        foreach(var rankdata in battleEffect.rankingData)
        {
            rankLeaders.Add(rankdata.leaderUnit.img+".png");
        }

        AddTextureList("unit/icon", rankLeaders, false);

        //カットイン
        List<string> cutinTextures = new List<string>();
        foreach(var cutin in battleEffect.unitStoryMst)
        {
            cutinTextures.Add(cutin.unitImg+ ".png");
        }

        if(cutinTextures.Count > 0)
        {
            AddTextureList("unit/cutin", cutinTextures, false);
        }
    }
    /// <summary>
    /// Error handler: it reuses the stored OnErrorModel or creates one, overwrites its header and
    /// stores it back. The category is set only for DAY_QUEST and COMPETITION; for other types a
    /// reused model keeps whatever category it already had.
    /// </summary>
    private void onErrorReceiveBattleEffect( MsgPackDataHeader header )
    {
        BattleSelectedModel bsm = BattleSelectedModel.Get();
        var previousError = Singleton<DataBase>.Instance.GetModel<OnErrorModel>();
        if(previousError == null)
        {
            // OnErrorModel is a ScriptableObject, so it is created through CreateInstance rather
            // than new.
            previousError = ScriptableObject.CreateInstance<OnErrorModel>();
        }

        previousError.header = header;
        if(bsm.battleType == BattleType.DAY_QUEST)
        {
            previousError.category = OnErrorModel.ErrorCategory.DAY_QUEST;
        }
        if(bsm.battleType == BattleType.COMPETITION)
        {
            previousError.category = OnErrorModel.ErrorCategory.COMPETITION;
        }

        Singleton<DataBase>.Instance.SetModel<OnErrorModel>(previousError);

    }
}
