/*
 * Holds the shared state of one battle: settings, counters, unit sets split by side plus an all
 * set, unit brains, achievement lists and the events that other parts listen to. A unit enters
 * through AddUnit. DieUnit and EscapeUnit drop it from its side set only, while RemoveUnit drops
 * it from all and checks whether its side is now empty, which raises a wave or mode finish event
 * by battle type. ApplyServerSetting writes server values into setting, and ResetRuntimeSetting
 * copies setting into runtimeSetting. Runtime values therefore carry server values only when the
 * apply step runs first.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using Friend;

[Serializable]
public class BattleContext
{
	public GameObject			rootObject;
	
	public bool					useServerValues;
	
	public bool					isBossBattle;
	public BattleStage			stage;
	public BattleCamera			mainCamera;
	public BattleUI				ui;
	public GameObject			surfaceEffectCamera;
	public GameObject			playArea;
	public bool					useLookAtCamera;
	public BattleUnitRuntimeParameter[]	playerParameters;
	public BattleBoss			giantBoss;
	public BattlePageSetting	setting;
	public BattlePageRuntimeSetting		runtimeSetting;
	
	public BattleStartData		startData;
	
	public int					waveNumber;
	public int					rewardItemCount;
	public ItemData[]			currentDropItems;
	public bool					keepInactiveOnStartWave;
	public int					comboCount;
	public int					comboFactor;
	
	public UnitSkillGenerator	skillGenerator;
	
	public int					competitionDistance;
	public DamageTextFactory	damageTextFactory;
	
	public bool					isRetired = false;
	public bool					isFeverTime = false;
	public bool					canDropFeverItem = true;
	
	public BattleFeverComponent  battleFeverComponent;
	
	public BattleUnitBase		currentTargetUnit;
	public TargetUnitHandler	targetHander;
	
	public bool					inAnotherWorld;
	public bool					isBossAppearAnimationPlaying;
	
	public BattleLogger			logger;
	public BattleTimeCounter	timeCounter;
	public bool					isSelectingContinue = false;
	
	public BattleType			battleType;
	
	public SpModeDistanceCounter spDisCounter = null;
	public SpModeBattleManager  spBattleMgr = null;
	
	public List<BattleAchievementModel> comboAchieveList = null;
	public List<BattleAchievementModel> damageAchieveList = null;
	public List<BattleAchievementModel> bossAchieveList = null;
	
	// Units.
	public HashSet<BattleUnitBase>		players = new HashSet<BattleUnitBase>();
	/// <summary>
	/// AddUnit puts every type other than Player here, so this set holds every non-player. The all
	/// set keeps a unit after DieUnit or EscapeUnit until RemoveUnit takes it out.
	/// </summary>
	public HashSet<BattleUnitBase>		enemies = new HashSet<BattleUnitBase>();
	public HashSet<BattleUnitBase>		all = new HashSet<BattleUnitBase>();
	
	/// <summary>
	/// These brains are told by DieUnit and EscapeUnit that a unit left. They are also what the
	/// stop, resume, hide and show helpers act on.
	/// </summary>
	public HashSet<BattleUnitBrainBase>	brains = new HashSet<BattleUnitBrainBase>();
	
	public BattleEndData				endData = new BattleEndData();
	
	public HashSet<ShakeCameraEffect>	enableShakeEffects = new HashSet<ShakeCameraEffect>();
	
	// Events.
	public event Action<BattleUnitBase>		OnAddUnit;
	public event Action<BattleUnitBase>		OnDieUnit;
	public event Action<BattleUnitBase>		OnEscapeUnit;
	public event Action<BattleUnitBase>		OnRemoveUnit;
	public event Action						OnFinishBossAppear;
	public event Action						OnInitWave;
	public event Action						OnStartWave;
	public event Action<bool>			OnFinishWave;
	public event Action						OnFinishWaveInterval;
	public event Action						OnStartBossAppearUIEffect;
	public event Action						OnWinBattle;
	public event Action						OnLoseBattle;
	public event Action						OnFinishBattleSpMode;
	public event Action						OnMoveAnotherWorld;
	public event Action						OnComeBackAnoterWorld;
	public event Action						OnChangeRewardItemCount;
	public event Action						OnContinue;
	public event Action						OnChangeComboCount;
	public event Action						OnChangeTargetUnit;
	public event Action<int>                OnFriendPanelDisp;
	public event Action<int>                OnUpdateNextFriendInfo;
	public event Action<int>                OnUpdateNextRewardInfo;
	
	public float BattleTime{
		get{ 
			return timeCounter.BattleTime;
		}
	}
	
	
	/// <summary>
	/// Splits the battle's achievements by type, keeping only those not yet achieved; entries of
	/// any other type are ignored. A null battledata changes nothing. A null achievement array
	/// leaves the three lists as they were, and while they are null the capture methods do nothing.
	/// </summary>
	public void SetBattleAchieveList(BattleDataModel battledata){
		if( battledata == null ) return;
		if( battledata.battleAchievement != null ){
			this.comboAchieveList = new List<BattleAchievementModel>();
			this.damageAchieveList = new List<BattleAchievementModel>();
			this.bossAchieveList = new List<BattleAchievementModel>();
			for( int i=0; i<battledata.battleAchievement.Length; i++ ){
				if( battledata.battleAchievement[i].achievementType == BattleAchievementModel.ACHIVEMENT_ID_COMBO && !battledata.battleAchievement[i].achieved ){
					this.comboAchieveList.Add(battledata.battleAchievement[i]);
				}
				else if( battledata.battleAchievement[i].achievementType == BattleAchievementModel.ACHIVEMENT_ID_DAMAGE && !battledata.battleAchievement[i].achieved ){
					this.damageAchieveList.Add(battledata.battleAchievement[i]);
				}
				else if( battledata.battleAchievement[i].achievementType == BattleAchievementModel.ACHIVEMENT_ID_BOSS && !battledata.battleAchievement[i].achieved ){
					this.bossAchieveList.Add(battledata.battleAchievement[i]);
				}
			}
		}
	}
	
	/// <summary>
	/// Captures on an exact match only. With a target of 50, counts 49 and 51 capture nothing and
	/// 50 captures. No achieved flag is set here, so reaching 50 again captures again.
	/// </summary>
	public void captureCombo( int comboCount ){
		if( this.comboAchieveList != null && this.comboAchieveList.Count > 0 ){
			foreach( BattleAchievementModel combodata in this.comboAchieveList ){
				if( comboCount == combodata.achievementTarget ){
					Singleton<CaptureManager>.Instance.Screenshot_Auto( combodata.battleAchievementMstId , combodata.shortMessage , combodata.ssMessage , null );
				}
			}
		}
	}
	
	/// <summary>
	/// Waits 0.2 seconds once, then captures each unachieved entry whose target the damage meets or
	/// passes, marking it achieved. With targets 1000 and 5000, a hit of 6000 captures both, 0.01
	/// seconds apart, and later hits capture neither.
	/// </summary>
	public IEnumerator captureDamage( int damage ){
		if( this.damageAchieveList != null && this.damageAchieveList.Count > 0 ){
			yield return new WaitForSeconds(0.2f);
			foreach( BattleAchievementModel damagedata in this.damageAchieveList ){
				if( damage >= damagedata.achievementTarget && !damagedata.achieved ){
					Singleton<CaptureManager>.Instance.Screenshot_Auto( damagedata.battleAchievementMstId , damagedata.shortMessage , damagedata.ssMessage , null );
					damagedata.achieved = true;
					yield return new WaitForSeconds(0.01f);
				}
			}
		}
	}
	
	/// <summary>
	/// Each entry whose target equals the given boss id is captured after its own one-second wait.
	/// </summary>
	public IEnumerator captureBoss( int boss_id ){
		if( this.bossAchieveList != null && this.bossAchieveList.Count > 0 ){
			foreach( BattleAchievementModel bossdata in this.bossAchieveList ){
				if( boss_id == bossdata.achievementTarget ){
					yield return new WaitForSeconds(1.0f);
					Singleton<CaptureManager>.Instance.Screenshot_Auto( bossdata.battleAchievementMstId , bossdata.shortMessage , bossdata.ssMessage , null );
				}
			}
		}
	}
	
	
	/// <summary>
	/// Because the sets are hash sets, adding the same unit twice leaves one entry, but OnAddUnit
	/// is raised on each call.
	/// </summary>
	public void AddUnit(BattleUnitBase unit)
	{
		if (unit.unitContext.parameter.type == UnitType.Player)
		{
			players.Add(unit);
		}
		else
		{
			enemies.Add(unit);
		}
		all.Add(unit);
		
		if (OnAddUnit != null)
		{
			OnAddUnit(unit);
		}
	}
	
	/// <summary>
	/// The unit stays in all here. If it is no longer in its side set, for example after an earlier
	/// DieUnit or EscapeUnit, the call stops before any brain notice or event.
	/// </summary>
	public void DieUnit(BattleUnitBase unit)
	{
		bool succeed = true;
		if (unit.unitContext.parameter.type == UnitType.Player)
		{
			succeed = players.Remove(unit);
		}
		else
		{
			succeed = enemies.Remove(unit);
			if( succeed ){
				// The boss capture runs as a coroutine on the dying unit itself. It is tied to
				// that object's lifetime through the one-second wait.
				unit.StartCoroutine( captureBoss(unit.unitContext.initialParameter.masterId) ); 
			}
			
		}
		if (!succeed) { return; }
		
		foreach (BattleUnitBrainBase brain in brains)
		{
			brain.OnRemoveOtherUnit(unit);
		}
		
		if (OnDieUnit != null)
		{
			OnDieUnit(unit);
		}
	}
	
	/// <summary>
	/// Works like DieUnit but without the boss capture, and it raises OnEscapeUnit instead.
	/// </summary>
	public void EscapeUnit(BattleUnitBase unit)
	{
		bool succeed = true;
		if (unit.unitContext.parameter.type == UnitType.Player)
		{
			succeed = players.Remove(unit);
		}
		else
		{
			succeed = enemies.Remove(unit);
		}
		if (!succeed) { return; }
		
		foreach (BattleUnitBrainBase brain in brains)
		{
			brain.OnRemoveOtherUnit(unit);
		}
		
		if (OnEscapeUnit != null)
		{
			OnEscapeUnit(unit);
		}
	}
	
	public void RemoveUnit(BattleUnitBase unit)
	{
		if (unit.unitContext.parameter.type == UnitType.Player)
		{
			players.Remove(unit);
		}
		else
		{
			enemies.Remove(unit);
		}
		// Only the first removal of a unit from all goes on to the event and the empty-side check;
		// later calls return here.
		if (!all.Remove(unit)) { return; }
		
		if (OnRemoveUnit != null)
		{
			OnRemoveUnit(unit);
		}
		
		UnitType typeOfRemovedUnit = unit.unitContext.parameter.type;
		// If any unit left in all is on the removed unit's side (player or non-player), the side
		// is not empty and nothing more happens. Dead or escaped units still in all count here
		// until they are removed too. Example: with enemies A and B, removing A returns here, and
		// removing B goes on to the finish events.
		foreach (BattleUnitBase u in all)
		{
			if ((u.unitContext.parameter.type == UnitType.Player) == (typeOfRemovedUnit == UnitType.Player))
			{
				return;
			}
		}

		// Boss, Event, Quest and Zeny battles report a lost wave when the players run out and a
		// won wave when the enemies do. Both special modes react only when the players run out,
		// and any other battle type raises nothing.
		if (battleType == BattleType.Boss || battleType == BattleType.Event)
		{
			if (typeOfRemovedUnit == UnitType.Player)
			{
				if (OnFinishWave != null)
				{
					OnFinishWave(false);
				}
			}
			else
			{
				if (OnFinishWave != null)
				{
					OnFinishWave(true);
				}
			}
		}
		else if (battleType == BattleType.Quest)
		{
			if (typeOfRemovedUnit == UnitType.Player)
			{
				if (OnFinishWave != null)
				{
					OnFinishWave(false);
				}
			}
			else
			{
				if (OnFinishWave != null)
				{
					OnFinishWave(true);
				}
			}
		}
		else if (battleType == BattleType.SpModeLow)
		{
			if (typeOfRemovedUnit == UnitType.Player)
			{
				if (OnFinishBattleSpMode != null)
				{
					OnFinishBattleSpMode();
				}
			}
		}
		else if (battleType == BattleType.SpModeHigh)
		{
			if (typeOfRemovedUnit == UnitType.Player)
			{
				if (OnFinishBattleSpMode != null)
				{
					OnFinishBattleSpMode();
				}
			}
		}
		else if (battleType == BattleType.Zeny)
		{
			if (typeOfRemovedUnit == UnitType.Player)
			{
				if (OnFinishWave != null)
				{
					OnFinishWave(false);
				}
			}
			else
			{
				if (OnFinishWave != null)
				{
					OnFinishWave(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the live set itself, so changes made by the caller change this context. Any type
	/// other than Player maps to enemies.
	/// </summary>
	public HashSet<BattleUnitBase> GetOursUnits(UnitType type)
	{
		return type == UnitType.Player ? players : enemies;
	}
	
	public HashSet<BattleUnitBase> GetOthersUnits(UnitType type)
	{
		return type == UnitType.Player ? enemies : players;
	}
	
	public void StopEveryoneBut(HashSet<BattleUnitBase> ignoreUnits)
	{
		foreach (BattleUnitBrainBase brain in brains)
		{
			// A brain is skipped if any of its parts is in ignoreUnits, so a unit made of several
			// parts keeps playing as a whole.
			if (ignoreUnits.Overlaps(brain.parts)) { continue; }
			brain.StopAnime();
		}
	}
	
	public void ResumeEveryone()
	{
		foreach (BattleUnitBrainBase brain in brains)
		{
			brain.ResumeAnime();
		}
	}
	
	public void HideEveryoneBut(HashSet<BattleUnitBase> ignoreUnits)
	{
		foreach (BattleUnitBrainBase brain in brains)
		{
			if (ignoreUnits.Overlaps(brain.parts)) { continue; }
			brain.Hide();
		}
	}

	public void ShowEveryone()
	{
		foreach (BattleUnitBrainBase brain in brains)
		{
			brain.Show();
		}
	}
	
	/// <summary>
	/// The first pass takes players whose ultra skill power is below 1.0 and whose ultra skill is
	/// available. If none qualify, it falls back to every player whose skill is available. Example:
	/// A at 0.4 and B at 1.0 give [A]; if both are at 1.0, the result is [A, B].
	/// </summary>
	public List<BattleUnit> GetPowerRecoveryCandidates()
	{
		var candidates = new List<BattleUnit>();
		foreach (BattleUnitBase player in players)
		{
			if (player.unitContext.parameter.ultraSkillPower >= 1.0f)
			{
				continue;
			}
			
			if (!player.IsAvailableUltraSkill())
			{
				continue;
			}
			
			candidates.Add((player as BattleUnit));
		}
		if (candidates.Count == 0)
		{
			foreach (BattleUnitBase player in players)
			{
				if (!player.IsAvailableUltraSkill())
				{
					continue;
				}
				candidates.Add((player as BattleUnit));
			}
		}
		return candidates;
	}
	
	/// <summary>
	/// Prefers players whose hp differs from their initial hp and falls back to every player when
	/// all are at their initial hp.
	/// </summary>
	public List<BattleUnit> GetHpRecoveryCandidates()
	{
		var candidates = new List<BattleUnit>();
		foreach (BattleUnitBase player in players)
		{
			if (player.unitContext.parameter.hp == player.unitContext.initialParameter.hp)
			{
				continue;
			}
			
			candidates.Add((player as BattleUnit));
		}
		if (candidates.Count == 0)
		{
			foreach (BattleUnitBase player in players)
			{				
				candidates.Add((player as BattleUnit));
			}
		}
		return candidates;
	}

	/// <summary>
	/// The result holds every player cast to BattleUnit, in set order.
	/// </summary>
	public List<BattleUnit> GetFeverTimeCandidates()
	{
		var candidates = new List<BattleUnit>();
		foreach (BattleUnitBase player in players)
		{
			candidates.Add((player as BattleUnit));
		}
		if (candidates.Count == 0)
		{
			foreach (BattleUnitBase player in players)
			{				
				candidates.Add((player as BattleUnit));
			}
		}
		return candidates;
	}

	
	public void NoticeStartWave()
	{
		if (OnStartWave == null)
		{
			return;
		}
		
		OnStartWave();
	}
	
	public void NoticeMoveAnotherWorld()
	{
		// The flag is set before the event so handlers already see the new state; the same holds
		// on the way back.
		inAnotherWorld = true;
		
		if (OnMoveAnotherWorld == null)
		{
			return;
		}
		
		OnMoveAnotherWorld();
	}
	
	public void NoticeComeBackAnoterWorld()
	{
		inAnotherWorld = false;
		
		if (OnComeBackAnoterWorld == null)
		{
			return;
		}
		
		OnComeBackAnoterWorld();
	}
	
	public void NoticeChangeComboCount()
	{
		if (OnChangeComboCount == null)
		{
			return;
		}
		
		OnChangeComboCount();
	}
	
	public void NoticeChangeTargetUnit()
	{
		if (OnChangeTargetUnit == null)
		{
			return;
		}
		
		OnChangeTargetUnit();
	}
	
	public void NoticeInitWave()
	{
		OnInitWave();
	}
	
	public void NoticeWinBattle()
	{
		OnWinBattle();
	}

	public void NoticeLoseBattle()
	{
		OnLoseBattle();
	}
	
	public void NoticeFinishWaveInterval()
	{
		OnFinishWaveInterval();
	}
	
	public void NoticeStartBossAppearUIEffect()
	{
		OnStartBossAppearUIEffect();
	}
	
	public void NoticeFinishBossAppear()
	{
		OnFinishBossAppear();
	}
	
	/// <summary>
	/// The count changes even when no handler is attached; the step defaults to 1.
	/// </summary>
	public void IncrementRewardItemCount(int incremant = 1)
	{
		rewardItemCount += incremant;
		if (OnChangeRewardItemCount == null)
		{
			return;
		}
		
		OnChangeRewardItemCount();
	}

	public void NoticeContinue()
	{
		OnContinue();
	}
	
	public BattleResultModel GetResultModel()
	{
		return endData.GetResultModel(this);
	}
	
	public BattleResultShowModel GetResultShowModel()
	{
		return endData.getBattleResultShowModel();
	}
	
	public void ApplyServerSetting()
	{
		// Does nothing unless server values are enabled. It overwrites the AI and drop item
		// settings in place with the values from the start data.
		if (!useServerValues) { return; }
		var ss = startData.setting;
		var ai = setting.AI;
		ai.damageCoefficientAlpha = ss.damageCoefficientAlpha;
		ai.damageCoefficientBeta = ss.damageCoefficientBeta;
		ai.attributeUpFactor = ss.attributeUpFactor;
		ai.attributeDownFactor = ss.attributeDownFactor;
		
		ai.attributeUpperUpFactor = ss.attributeUpperUpFactor;
		ai.attributeUpperDownFactor = ss.attributeUpperDownFactor;
		ai.attributeSameTypeUpFactor = ss.attributeSameTypeUpFactor;
		ai.attributeSameTypeDownFactor = ss.attributeSameTypeDownFactor;

		ai.attackDamageFactor = ss.attackDamageFactor;
		ai.defendDamageFactor = ss.defendDamageFactor;
		ai.damageMinWhenValueIsMinus = ss.damageMinWhenValueIsMinus;
		ai.damageMaxWhenValueIsMinus = ss.damageMaxWhenValueIsMinus;
		ai.randomFactorFrom = ss.randomFactorFrom;
		ai.randomFactorTo = ss.randomFactorTo;
		ai.baseDamageFactor = ss.baseDamageFactor;
		ai.criticalDamageFactor = ss.criticalDamageFactor;
		ai.comboFactorThreshold = ss.comboFactorThreshold;
		ai.comboFactorCoefficientAlpha = ss.comboFactorCoefficientAlpha;
		ai.comboFactorCoefficientBeta = ss.comboFactorCoefficientBeta;
		ai.comboFactorExponent = ss.comboFactorExponent;

		var di = setting.dropItem;
		di.powerItemDropProbability = ss.powerItemDropProbability;
		di.powerItemDropComboFactor = ss.powerItemDropComboFactor;
		di.powerItemRecoveryFactor = ss.powerItemRecoveryFactor;
		di.powerItemDropMax = ss.powerItemDropMax;
		di.powerItemRecoveryDecreaseFactor = ss.powerItemRecoveryDecreaseFactor;
		di.allPowerItemDropProbability = ss.allPowerItemDropProbability;
		di.feverTimeItemDropProbability = ss.feverTimeItemDropProbability;
		
		var sm = BattleSelectedModel.Get();
		// The hp drop probability is taken from the server only when the selected model's battle
		// type is SpModeHigh. That type is read from BattleSelectedModel, not from this context's
		// battleType.
		if( sm.battleType == BattleType.SpModeHigh ) di.hpItemDropProbability = ss.hpItemDropProbability;
	}
	
	/// <summary>
	/// Runtime drop and combo values restart from the current settings. The fever time probability
	/// comes from the fever time item drop probability.
	/// </summary>
	public void ResetRuntimeSetting()
	{
		var di = setting.dropItem;
		var ri = runtimeSetting;
		ri.powerItemDropProbability = di.powerItemDropProbability;
		ri.powerItemRecoveryFactor = di.powerItemRecoveryFactor;
		ri.allPowerItemDropProbability = di.allPowerItemDropProbability;
		ri.hpItemDropProbability = di.hpItemDropProbability;
		ri.hpItemRecoveryFactor = di.hpItemRecoveryFactor;
		ri.feverTimeProbability = di.feverTimeItemDropProbability;
		
		var ci = setting.combo;
		ri.comboLimitTimeOnGround = ci.comboLimitTimeOnGround;
		ri.comboLimitTimeInAir = ci.comboLimitTimeInAir;
	}
	
	/// <summary>
	/// Keeps the largest distance seen. With 120 stored, 90 is ignored and 150 replaces it.
	/// </summary>
	public void SaveCompetitionDistance(int distance)
	{
		if (distance > endData.competitionDistance)
		{
			endData.competitionDistance = distance;
		}
	}
	
	/// <summary>
	/// Raises the event with the distance only when a handler is attached; the two methods below do
	/// the same for their own events.
	/// </summary>
	public void DispFriendPanel(int distance)
	{
		if (OnFriendPanelDisp != null)
		{
			OnFriendPanelDisp(distance);
		}
	}

	public void UpdateNextFriendInfo(int distance)
	{
		if (OnUpdateNextFriendInfo != null)
		{
			OnUpdateNextFriendInfo(distance);
		}
	}
	public void UpdateNextRewradInfo(int distance)
	{
		if (OnUpdateNextRewardInfo != null)
		{
			OnUpdateNextRewardInfo(distance);
		}
	}

}
