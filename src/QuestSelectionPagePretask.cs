/*
 * Prepares the quest selection screen for one area. It queues atlases and backgrounds, reloads the
 * area's quest list, reloads user data unless told not to, and picks the field BGM. When the
 * quests arrive, onReceiveQuestList gathers reward icons, unit quest faces and quest backgrounds
 * into sets and queues them. If a quest id was passed in, it then points BattleSelectedModel at
 * that quest's index.
 */
using System.Collections.Generic;

public class QuestSelectionPagePretask : ConnectionTask
{
	/// <summary>
	/// Sent with the quest request through SetAreaId.
	/// </summary>
	private int areaId;
	/// <summary>
	/// When true, the cached user data is kept and no user request is made.
	/// </summary>
	private bool noUserAPI;
	/// <summary>
	/// Zero or less means no quest is preselected; a positive id selects the matching quest once
	/// the list arrives.
	/// </summary>
	private int questId;

	public QuestSelectionPagePretask (int areaId, bool noUserAPI = false, int questId = 0)
	{
		this.areaId = areaId;
		this.noUserAPI = noUserAPI;
		this.questId = questId;
	}
	
	public override void OnStartConnection ()
	{
		List<string> imgList = new List<string>();
		imgList.Add("Quest_Selection_Page.png");
		imgList.Add("bottom_menu_parts.png");
		imgList.Add("present_box_page.png");
		imgList.Add("quest_world.png");
		imgList.Add("battle_page.png");
		imgList.Add("Unit_Detail_Page.png");
		imgList.Add("Item_Img.png");
		AddTextureList ("atlas", imgList, false);

		List<string> imgList2 = new List<string> ();
		imgList2.Add ("bg_footer.png");
		AddTextureList ("area_page", imgList2, false);

		List<string> imgList3 = new List<string> ();
		imgList3.Add ("bg.jpg");
		AddTextureList ("background", imgList3, false);

		// CROWN 2019 イベントが終了しても削除してはいけない画像（正月実装タスクから引用）
		List<string> imgList4 = new List<string>();
		imgList4.Add ("AllClear.png");
		AddTextureList ("quest_selection_page", imgList4, false);

		// Deleting first keeps the previous area's quests out of the DataBase until this request
		// answers.
		Singleton<DataBase>.Instance.DeleteModel<QuestDataModel[]> ();
		GetData<QuestQuestRequest,QuestDataModel[]> (onReceiveQuestList).SetAreaId (areaId);

		if (!noUserAPI) {
			Singleton<DataBase>.Instance.DeleteModel<UserDataModel> ();
			GetData<UserRequest, UserDataModel>(null);
		}

		BattleSelectedModel battleSelecteModel = BattleSelectedModel.Get ();
		// Resets the selection to the first quest; onReceiveQuestList may replace it when questId
		// is set.
		battleSelecteModel.selectedIndex = 0;

		List<string> fileList = new List<string> ();
		if (Singleton<DataBase>.Instance.GetModel<FieldSummaryModel[]>() != null) {
			// Field ids start at 1 and the summary array at 0, so fieldId 3 reads element 2.
			fileList.Add(Singleton<DataBase>.Instance.GetModel<FieldSummaryModel[]>()[battleSelecteModel.fieldId-1].bgm);
		}
		else {
			// Without field summaries a fixed mapping is used, and unknown field ids fall back to
			// the kingdom BGM.
			switch (battleSelecteModel.fieldId) {
			case (int) GlobalConst.FieldID.KINGDOM_OF_DARKNESS:
				fileList.Add ("bgm_kingdom");
				break;
			case (int) GlobalConst.FieldID.ELEMENT_BIRTHPLACE:
				fileList.Add ("bgm_element");
				break;
			case (int) GlobalConst.FieldID.RISING_SUN_CONTINENT:
				fileList.Add ("bgm_japan");
				break;
			case (int) GlobalConst.FieldID.HELLS_OF_ELEMENT:
				fileList.Add ("bgm_hell");
				break;
			default:
				fileList.Add ("bgm_kingdom");
				break;
			}
		}
		
		AddAssetbundleList ("bgm", fileList, false, false);

		// アトラス画像などで共通化が利くものはアンロードしない。
		if (TutorialManager.IsReleaseFirstMapEnd()) {
			// These calls are made only after the first map tutorial has been released; before
			// that they are not made at all.
			SetUnloadAssetBundleAll (false);
			SetUnloadTextureAll(false, false);
		}
	}
	
	/// <summary>
	/// These sets are fields, so they drop duplicate file names and keep their entries across
	/// calls.
	/// </summary>
	HashSet<string> unitIconImages = new HashSet<string>();
	HashSet<string> materiaIconImages = new HashSet<string>();
	HashSet<string> unitQuestImages = new HashSet<string>();
    HashSet<string> bgQuestImages = new HashSet<string>();
	// クエスト情報を受け取ったら実行
	private void onReceiveQuestList (QuestDataModel[] model)
	{
		foreach(QuestDataModel qm in model) {
			// ミッション報酬
			if (qm.clearCompReward.itemType == 1)  {
				// Item type 1 is a unit reward with a .png icon and type 8 a material with a .jpg
				// icon; other types add nothing. Step rewards below follow the same rule.
				unitIconImages.Add (qm.clearCompReward.unitImg + ".png");
			} else if(qm.clearCompReward.itemType == 8) {
				materiaIconImages.Add (qm.clearCompReward.unitImg + ".jpg");
			}

			// ユニットークエスト顔画像
			if (qm.eQuestType == EquestType.unit_quest) {
				unitQuestImages.Add (qm.unitImg + ".png");
			}
			foreach(QuestStepDataModel sm in qm.steps) {
				// ステップ報酬
				foreach(RewardDataModel rm in sm.obtainableItem) {
					if (rm.itemType == 1)  {
						unitIconImages.Add (rm.unitImg + ".png");
					} else if(rm.itemType == 8) {
						materiaIconImages.Add (rm.unitImg + ".jpg");
					}
				}
			}

            // ユニットークエスト遺跡背景画像
            if (qm.bgName != null) {
                bgQuestImages.Add(qm.bgName + ".jpg");
            }
		}
		// 報酬アイコン
		AddTextureList ("unit/icon", new List<string>(unitIconImages), false);
		AddTextureList ("item/material", new List<string>(materiaIconImages), false);
		
		// ユニットークエスト顔画像
		AddTextureList ("unit/quest", new List<string>(unitQuestImages), false);

        // ユニットークエスト遺跡背景画像
        AddTextureList("bg/quest", new List<string>(bgQuestImages), false);
		
		//プレゼントからクエストIDを指定して遷移してきた時のみ実行する
		if (questId > 0) {
			// Quests are walked in order and areaName is set from each one. If no quest matches,
			// selectedIndex stays at 0 and areaName holds the last quest's area; a match in third
			// position gives index 2.
			BattleSelectedModel battleSelected = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
			QuestDataModel[] qm = Singleton<DataBase>.Instance.GetModel<QuestDataModel[]>();
			int index = 0;
			foreach(QuestDataModel curr_qm in qm) {				
				//エリア名を取得
				battleSelected.areaName = curr_qm.areaName;

				//クエストIDが一致していたら
				if(curr_qm.questId == questId) {
					battleSelected.selectedIndex = index;
					break;
				}
				index++;
			}
			//選択中のインデックス番号をセット
			Singleton<DataBase>.Instance.SetModel<BattleSelectedModel>(battleSelected);
		}
	}
}
