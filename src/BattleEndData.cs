/*
 * Collects battle statistics during play and, at the end, turns them and the stored battle data
 * into result models. GetResultModel builds one BattleResultModel from several sources:
 * achievement captures from CaptureManager, per-unit data from BattleDataModel, live hp and skill
 * counts from the BattleContext, and the accumulated counters, drops, per-enemy defeat counts and
 * battle time. getBattleResultShowModel reads the name and tip of the unit stored in
 * lastAttackEnemyUnit, so that field must be set before it is called.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BattleEndData {

	/// <summary>
	/// 最後に受けた攻撃の属性。
	/// </summary>
	public AttackType lastAttackType;
	
	/// <summary>
	/// 最後にとどめを刺されたやつ。
	/// </summary>
	public BattleUnitBase lastAttackEnemyUnit;
	
	/// <summary>
	/// 最大コンボ数。
	/// </summary>
	public int maxCombo;

	/// <summary>
	/// 最大ダメージ。
	/// </summary>
	public int maxDamage;

	/// <summary>
	/// 倒した敵ユニット総数。
	/// </summary>
	public int crushEnemyCnt;

	/// <summary>
	/// ファイヤーチームが発動したFeverの総数。
	/// </summary>
	public int totalFeverCnt;
	
	/// <summary>
	/// タップキャラが進化で移動した合計。
	/// </summary>
	public int competitionDistance;
	
	/// <summary>
	/// 取得したアイテムのみ保持する。
	/// </summary>
	public Dictionary<int, ItemData> getDropItems = new Dictionary<int, ItemData>();
	
	/// <summary>
	/// GetResultModel hands this over as an array only when it is non-empty; otherwise
	/// optionalEnemyStatus is not assigned.
	/// </summary>
	public List<OptionalEmenyStatus> defeatOptionalEnemys = new List<OptionalEmenyStatus>();
	
	/// <summary>
	/// 選択バトルで倒した敵ごとの撃破数。
	/// </summary>
	public Dictionary<int, int> battleEnemySubjugation = new Dictionary<int, int>();
	
	/// <summary>
	/// Each array in the result is sized from its source collection and filled in that collection's
	/// enumeration order. An empty source leaves the matching result field unassigned.
	/// </summary>
	public BattleResultModel GetResultModel(BattleContext context) {
		var model = ScriptableObject.CreateInstance<BattleResultModel>();
		
		//達成条件を満たしたデータ
		var captureList = Singleton<CaptureManager>.Instance.AutoCaptureList;
		if (captureList.Count > 0) {
			int i = 0;
			// The array length equals the capture count, and i advances once per copy, so every
			// slot is filled.
			model.compAchievement = new BattleAchievementSendModel[captureList.Count];
			foreach (var cap in captureList) {
				var setModel = ScriptableObject.CreateInstance<BattleAchievementSendModel>();
				setModel.achievement_id = cap.achievement_id;
				setModel.capture_time = cap.capture_time;
				model.compAchievement[i] = setModel; i++;
			}
		}
		
		var selectedModel = BattleSelectedModel.Get();
		var dataModel = Singleton<DataBase>.Instance.GetModel<BattleDataModel>();
		// Quest and unit data are copied only when both the selected battle and the stored battle
		// data exist.
		if (selectedModel != null && dataModel != null) {
			model.battleId = dataModel.battleId;
			model.questId = dataModel.questId;
			model.questStepId = dataModel.questStepId;
			model.massId = dataModel.massId;
			model.partyDataId = dataModel.partyDataId;
			model.unitGainExp = dataModel.unitGainExp;
			model.strengthenPoint = dataModel.strengthenPoint;
			model.dayQuestId = dataModel.dayQuestId;
			model.dayQuestDifficulty = dataModel.dayQuestDifficulty;
			
			//本体
			model.unitStatus = new PartyUnitStatusModel[dataModel.partyUnit.Length];
			for (int i = 0; i < dataModel.partyUnit.Length; i++) {
				var unit = dataModel.partyUnit[i];
				if(unit.unitDataId <= 0) continue;

				var status = ScriptableObject.CreateInstance<PartyUnitStatusModel>();
				status.unitMstId = unit.unitMstId;
				status.unitDataId = unit.unitDataId;
				status.isLeaderUnit = unit.isLeaderUnit;
				status.isPartnerUnit = unit.isPartnerUnit;
				status.unitLevel = unit.unitLevel;

				//ゲーム内データからかかなきゃだめw
				BattleUnitRuntimeParameter p;
				// Runtime parameters are looked up through GetClientUnitIndex with 3 for joint
				// battles and 4 otherwise. Slot i then reads that player's live hp and skill
				// counts.
				if (selectedModel.battleType == BattleType.JointBattle)
					p = context.playerParameters[BattleDataModel.GetClientUnitIndex(i, 3)];
				else
					p = context.playerParameters[BattleDataModel.GetClientUnitIndex(i, 4)];

				// A unit counts as dead when its remaining hp is 0 or below; for example, hp 0 or
				// -5 both give true.
				status.wasDied = p.hp <= 0;
				status.superSkillCount = p.superSkillCount;
				status.esotericSkillCount = p.esotericSkillCount;

				model.unitStatus[i] = status;
			}
		}
		
		//ゲーム内データ
		model.isFinishedByEsoteric = lastAttackType == AttackType.Esoteric;
		model.combo = maxCombo;
		model.damage = maxDamage;
		// Festival and joint battles both send fever and defeat totals, but they put the quest id
		// and the distance into different fields.
		if (selectedModel.battleType == BattleType.Festival) {
			model.competitionQuestId = selectedModel.questId;
			model.competitionDistance = competitionDistance;
			model.fever = totalFeverCnt;
			model.enemySubjugation = crushEnemyCnt;
		}
		if (selectedModel.battleType == BattleType.JointBattle) {
			model.jointQuestId = selectedModel.jointQuestId;
			model.jointDistance = competitionDistance;
			model.fever = totalFeverCnt;
			model.enemySubjugation = crushEnemyCnt;
		}
		
		if (defeatOptionalEnemys.Count > 0) model.optionalEnemyStatus = defeatOptionalEnemys.ToArray();
		
		if (getDropItems.Count > 0) {
			model.getItem = new GetItemModel[getDropItems.Count];
			int i = 0;
			foreach (var item in getDropItems) {
				var itemData = item.Value;
				var getItemModel = ScriptableObject.CreateInstance<GetItemModel>();
				getItemModel.dropItemMstId = itemData.dropItemMstId;
				getItemModel.itemType = (int)itemData.type;
				getItemModel.itemId = itemData.id;
				getItemModel.unitImg = itemData.unitImg;
				model.getItem[i++] = getItemModel;
			}
		}
		
		// One entry is made per enemy id, with the dictionary key as enemyId and the value as
		// subjugationCount.
		if (battleEnemySubjugation.Count > 0) {
			model.battleEnemySubjugation = new BattleEnemySubjugationModel[battleEnemySubjugation.Count];
			var index = 0;
			foreach (var item in battleEnemySubjugation) {
				var setModel = ScriptableObject.CreateInstance<BattleEnemySubjugationModel>();
				setModel.enemyId = item.Key;
				setModel.subjugationCount = item.Value;
				model.battleEnemySubjugation[index++] = setModel;
			}
		}
		
		model.clearTime = context.BattleTime;
		
		return model;
	}

	/// <summary>
	/// 最後とどめを刺した敵の名前・紹介文を提供する。
	/// </summary>
	/// <returns>Battle result show model.</returns>
	public BattleResultShowModel getBattleResultShowModel() {
		var model = ScriptableObject.CreateInstance<BattleResultShowModel>();
		
		// These are the unit's initial parameters, so the name and tip shown are its starting
		// values.
		var p = lastAttackEnemyUnit.unitContext.initialParameter;
		model.lastAttackEnemyName = p.name;
		model.lastAttackEnemyTip = p.tip;
		
		return model;
	}
}
