/*
 * Turns the server's BattleDataModel into what a battle starts from: asset references, tuning
 * settings, parties, waves, an optional giant boss and a distance-sorted list of special enemies.
 * SetFromOnlineData is the single entry point. It sets _loadPrefab first because every LoadAsset
 * call reads it, so with loadPrefab false all prefab, stage and audio fields stay null while every
 * number is still filled in. The private To… helpers each map one server model to a client type,
 * casting integers to enums and numbers to float. Arrays the server leaves out keep their empty
 * defaults rather than becoming null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトル開始時のデータ(サーバーの BattleDataModel から作る)
/// </summary>
[Serializable]
public class BattleStartData
{
	/// <summary>
	/// One wave's enemies. dropItems gathers every enemy's drops in enemy order. optionalEnemy
	/// stays null when the server sends none, and its appear probability is a fraction from 0 to 1,
	/// not a percentage.
	/// </summary>
	[Serializable]
	public class Wave
	{
		public BattleUnitData[] enemies;
		public ItemData[] dropItems;
		public BattleUnitData optionalEnemy;
		public float optionalEnemyAppearProbability;
	}

	/// <summary>
	/// The prefab comes from the first server part. parameter has one slot per PartType value, and
	/// a slot stays null when the server sends no part of that type.
	/// </summary>
	[Serializable]
	public class GiantBoss
	{
		public GameObject prefab;
		public BattleUnitParameter[] parameter;//BattleBossPart.PartType 順
	}

	/// <summary>
	/// サーバーから来るバトルの設定値
	/// </summary>
	[Serializable]
	public class Setting
	{
		/// <summary>
		/// These damage and combo values stay at their defaults when the server sends no setting
		/// block; the item and fever values below are always copied.
		/// </summary>
		public float damageCoefficientAlpha;
		public float damageCoefficientBeta;
		public float attributeUpFactor;
		public float attributeDownFactor;
		public float attributeUpperUpFactor;
		public float attributeUpperDownFactor;
		public float attributeSameTypeUpFactor;
		public float attributeSameTypeDownFactor;
		public float attackDamageFactor;
		public float defendDamageFactor;
		public int damageMinWhenValueIsMinus;
		public int damageMaxWhenValueIsMinus;
		public float randomFactorFrom;
		public float randomFactorTo;
		public float baseDamageFactor;
		public float criticalDamageFactor;
		public int comboFactorThreshold;
		public float comboFactorCoefficientAlpha;
		public float comboFactorCoefficientBeta;
		public float comboFactorExponent;

		public float powerItemDropProbability;
		public float powerItemDropComboFactor;
		public float powerItemRecoveryFactor;
		public int powerItemDropMax;
		public float powerItemRecoveryDecreaseFactor;
		public float allPowerItemDropProbability;
		public float feverTimeItemDropProbability;
		public float hpItemDropProbability;

		public int ftModeDuration;
		public int ftModeDropItemTimeInterval;
		public float ftModeAttackIncreaseFactor;
	}

	public BattleType battleType;
	public GameObject stage;
	public AudioClip bgm;
	public AudioClip bossBgm;
	public Setting setting = new Setting();
	public UnitSkillCommand[] playerSkills;
	public BattleUnitData[] players;
	public BattleUnitData[] friendParty1 = new BattleUnitData[0];
	public BattleUnitData[] friendParty2 = new BattleUnitData[0];
	public Wave[] waves = new Wave[0];
	public GiantBoss giantBoss;
	public BattleUnitData_SpEnemy[] enemyLoop = new BattleUnitData_SpEnemy[0];

	public int waveCount { get { return waves.Length; } }

	/// <summary>
	/// Set at the start of SetFromOnlineData and read by LoadAsset; while false, every asset lookup
	/// returns null without touching the bundle list.
	/// </summary>
	private bool _loadPrefab;

	/// <summary>
	/// サーバーのバトルデータから作る。loadPrefab ならダウンロード済みのアセットバンドルからプレハブを取り出す
	/// </summary>
	public void SetFromOnlineData(BattleDataModel model, bool loadPrefab)
	{
		_loadPrefab = loadPrefab;
		battleType = (BattleType)model.battleType;
		stage = LoadAsset(model.stageCategory, model.stageName) as GameObject;
		bgm = LoadAsset(model.bgmCategory, model.bgmName) as AudioClip;
		// The boss BGM is looked up in the normal BGM's category; an empty name leaves it null
		// with no lookup.
		bossBgm = string.IsNullOrEmpty(model.bossBgmName) ? null : LoadAsset(model.bgmCategory, model.bossBgmName) as AudioClip;
		SetSetting(model);
		// playerSkills is null when the model has no player or the player has no skill commands.
		playerSkills = model.player != null ? ToSkills(model.player.skillCommands) : null;

		// サーバーは昇順、クライアントは逆順に並べる
		int partyCount = battleType == BattleType.Joint ? 3 : 4;
		players = ToParty(model.partyUnit, partyCount, FriendType.General);
		// Each friend party is built only when the server array reaches that index; otherwise the
		// empty default array stays.
		if (model.friendParty != null && model.friendParty.Length > 0) friendParty1 = ToParty(model.friendParty[0], partyCount, FriendType.FromParty1);
		if (model.friendParty != null && model.friendParty.Length > 1) friendParty2 = ToParty(model.friendParty[1], partyCount, FriendType.FromParty2);

		if (model.wave != null)
		{
			waves = new Wave[model.wave.Length];
			// Waves keep the server's order, and each needs a non-null enemy array.
			for (int i = 0; i < waves.Length; i++) waves[i] = ToWave(model.wave[i], model);
		}

		// A giant boss needs at least one part entry; otherwise giantBoss stays null.
		if (model.giantBoss != null && !ArrayUtility.IsNullOrEmpty(model.giantBoss.giantBossPart))
		{
			var parts = model.giantBoss.giantBossPart;
			giantBoss = new GiantBoss();
			// Every part shares the prefab named by the first server part.
			giantBoss.prefab = LoadAsset(parts[0].category, parts[0].name) as GameObject;
			giantBoss.parameter = new BattleUnitParameter[Enum.GetValues(typeof(BattleBossPart.PartType)).Length];
			foreach (var part in parts)
			{
				var parameter = ToEnemyParameter(part, model);
				// Replaces the drops ToEnemyParameter set from the part's own list, so every part
				// carries the boss-wide drop list instead.
				parameter.dropItems = ToItems(model.giantBoss.dropItem);
				// partType is used directly as the array index: 0 Body, 1 LeftPart, 2 RightPart.
				// If two parts send the same type, the later one overwrites the earlier.
				giantBoss.parameter[part.partType] = parameter;
			}
		}

		if (model.enemyAppearDistance != null)
		{
			// Normal and forced enemies from every distance entry go into one list before sorting.
			var loop = new List<BattleUnitData_SpEnemy>();
			foreach (var distance in model.enemyAppearDistance)
			{
				AddSpEnemies(loop, distance.appearEnemy, false, model);
				AddSpEnemies(loop, distance.forceAppearEnemy, true, model);
			}
			// Sorts ascending by appearDistance, e.g. 300, 100, 200 becomes 100, 200, 300;
			// List.Sort is not stable, so entries with equal distances may end up in any order.
			loop.Sort((a, b) => a.appearDistance.CompareTo(b.appearDistance));
			enemyLoop = loop.ToArray();
		}
	}

	/// <summary>
	/// Returns the bundle's main asset, or null when prefabs are off, the bundle is not listed or
	/// its AssetBundle is missing. Callers cast with as, so an asset of the wrong type also ends up
	/// null.
	/// </summary>
	private UnityEngine.Object LoadAsset(string category, string name)
	{
		if (!_loadPrefab) return null;
		var bundle = AssetbundleListModel.GetAssetbundleModel(category, name);
		return (bundle == null || bundle.Assetbundle == null) ? null : bundle.Assetbundle.mainAsset;
	}

	private void SetSetting(BattleDataModel model)
	{
		var s = setting;
		var ss = model.setting;
		// Writes into the existing setting object, so without a server block the damage fields
		// keep whatever they held, which is zero for a new instance.
		if (ss != null)
		{
			s.damageCoefficientAlpha = (float)ss.damageCoefficientAlpha;
			s.damageCoefficientBeta = (float)ss.damageCoefficientBeta;
			s.attributeUpFactor = (float)ss.attributeUpFactor;
			s.attributeDownFactor = (float)ss.attributeDownFactor;
			s.attributeUpperUpFactor = (float)ss.attributeUpperUpFactor;
			s.attributeUpperDownFactor = (float)ss.attributeUpperDownFactor;
			s.attributeSameTypeUpFactor = (float)ss.attributeSameTypeUpFactor;
			s.attributeSameTypeDownFactor = (float)ss.attributeSameTypeDownFactor;
			s.attackDamageFactor = (float)ss.attackDamageFactor;
			s.defendDamageFactor = (float)ss.defendDamageFactor;
			s.damageMinWhenValueIsMinus = ss.damageMinWhenValueIsMinus;
			s.damageMaxWhenValueIsMinus = ss.damageMaxWhenValueIsMinus;
			s.randomFactorFrom = (float)ss.randomFactorFrom;
			s.randomFactorTo = (float)ss.randomFactorTo;
			s.baseDamageFactor = (float)ss.baseDamageFactor;
			s.criticalDamageFactor = (float)ss.criticalDamageFactor;
			s.comboFactorThreshold = ss.comboFactorThreshold;
			s.comboFactorCoefficientAlpha = (float)ss.comboFactorCoefficientAlpha;
			s.comboFactorCoefficientBeta = (float)ss.comboFactorCoefficientBeta;
			s.comboFactorExponent = (float)ss.comboFactorExponent;
		}
		s.powerItemDropProbability = (float)model.powerItemDropProbability;
		s.powerItemDropComboFactor = (float)model.powerItemDropComboFactor;
		s.powerItemRecoveryFactor = (float)model.powerItemRecoveryFactor;
		s.powerItemDropMax = model.powerItemDropMax;
		s.powerItemRecoveryDecreaseFactor = (float)model.powerItemRecoveryDecreaseFactor;
		s.allPowerItemDropProbability = (float)model.allPowerItemDropProbability;
		s.feverTimeItemDropProbability = (float)model.feverItemDropProbability;
		s.hpItemDropProbability = (float)model.hpItemDropProbability;
		// Fever duration and drop interval are copied as whole numbers with no unit conversion
		// here.
		s.ftModeDuration = model.feverItemDurationTime;
		s.ftModeDropItemTimeInterval = model.feverItemIntervalTime;
		s.ftModeAttackIncreaseFactor = (float)model.feverItemAttackFactor;
	}

	/// <summary>
	/// Builds the party like the array overload, then gives each filled slot the friend party's
	/// maxMoveDistance; empty slots stay null.
	/// </summary>
	private BattleUnitData[] ToParty(FriendPartyModel party, int count, FriendType friendType)
	{
		var data = ToParty(party.friendUnit, count, friendType);
		foreach (var unit in data)
		{
			if (unit != null) unit.parameter.friendMaxDistance = party.maxMoveDistance;
		}
		return data;
	}

	/// <summary>
	/// Always returns exactly count slots. A null unit list gives all nulls.
	/// </summary>
	private BattleUnitData[] ToParty(PartyUnitDetailModel[] units, int count, FriendType friendType)
	{
		var party = new BattleUnitData[count];
		if (units == null) return party;
		for (int i = 0; i < units.Length; i++)
		{
			int index = BattleDataModel.GetClientUnitIndex(i, count);
			// Units with a non-positive unitDataId, or whose client index falls outside 0 to
			// count-1, are dropped and leave their slot null.
			if (units[i].unitDataId <= 0 || index < 0 || index >= count) continue;
			party[index] = new BattleUnitData {
				prefab = LoadAsset(units[i].category, units[i].name) as GameObject,
				parameter = ToPlayerParameter(units[i], friendType),
			};
		}
		return party;
	}

	private BattleUnitParameter ToPlayerParameter(PartyUnitDetailModel u, FriendType friendType)
	{
		var p = new BattleUnitParameter();
		p.masterId = u.unitMstId;
		p.name = u.name;
		// A partner unit is always marked Friend, whatever friend type the party was built with.
		p.friendType = u.isPartnerUnit ? FriendType.Friend : friendType;
		p.isLeader = u.isLeaderUnit;
		p.attribute = (UnitBattleAttribute)u.attribute;
		p.unitBattleType = (UnitBattleType)u.battleType;
		p.jobType = (JobType)u.jobType;
		p.moveType = (MoveType)u.moveType;
		p.fieldType = u.fieldId;
		p.rarity = u.rarity;
		p.hp = u.hp;
		p.attack = u.attack;
		p.defence = u.defense;
		p.speed = u.speed;
		p.attackPenetrate = u.attackPenetrate;
		SetResistances(p, u.poisonResistance, u.paralysisResistance, u.curseResistance, u.petrifactionResistance, u.darknessResistance, u.silenceResistance);
		p.superSkillLevel = u.unitSuperSkillLevel;
		p.esotericSkillLevel = u.unitEsotericSkillLevel;
		p.skills = ToSkills(u.skillCommands);
		p.skillCount = u.skillCount;
		p.ultraSkillPower = (float)u.ultraSkillPower;
		p.skillRecoveryTimeMin = (float)u.skillRecoveryTimeMin;
		p.skillRecoveryTimeMax = (float)u.skillRecoveryTimeMax;
		p.playerNormalSuperArmorRate = (float)u.normalSuperArmorRate;
		p.playerAttacksSuperArmorRate = (float)u.attacksSuperArmorRate;
		p.playerSkillSuperArmorRate = (float)u.skillSuperArmorRate;
		p.skillCriticalProbability = (float)u.skillCriticalProbability;
		p.invokeSkillProbability = (float)u.invokeSkillProbability;
		p.skillIntervalTime = (float)u.skillIntervalTime;
		return p;
	}

	private BattleUnitParameter ToEnemyParameter(EnemyModel e, BattleDataModel model)
	{
		var p = new BattleUnitParameter();
		p.masterId = e.enemyMstId;
		p.name = e.enemyname;
		p.tip = e.tip;
		p.moveType = (MoveType)e.moveType;
		p.type = (EnemyType)e.type;
		p.friendType = FriendType.Enemy;
		p.exp = e.exp;
		p.attribute = (UnitBattleAttribute)e.attribute;
		p.unitBattleType = (UnitBattleType)e.battleType;
		// 上限が設定されていればそこで抑える
		p.hp = model.enemyUpperHp > 0 ? Mathf.Min(e.hp, model.enemyUpperHp) : e.hp;
		p.attack = model.enemyUpperAttack > 0 ? Mathf.Min(e.attack, model.enemyUpperAttack) : e.attack;
		p.defence = model.enemyUpperDefense > 0 ? Mathf.Min(e.defense, model.enemyUpperDefense) : e.defense;
		p.speed = e.speed;
		SetResistances(p, e.poisonResistance, e.paralysisResistance, e.curseResistance, e.petrifactionResistance, e.darknessResistance, e.silenceResistance);
		p.dropItems = ToItems(e.dropItem);
		p.superArmorPoint = e.superArmorPoint;
		p.superArmorRecoveryPerSecond = (float)e.superArmorRecoveryPerSecond;
		p.breakRecoveryTime = (float)e.breakRecoveryTime;
		// penetrateRates keeps its default when the server sends none.
		if (e.penetrateRate != null)
		{
			p.penetrateRates = Array.ConvertAll(e.penetrateRate, r => new BattleUnitParameter.PenetrateRate {
				jobType = (JobType)r.jobType, penetrateRate = (float)r.penetrateRate });
		}
		p.enemySuperArmorAccessionStartTime = (float)e.superArmorAccessionStartTime;
		p.enemySuperArmorAccessionValuePerSecond = (float)e.superArmorAccessionValuePerSecond;
		p.enemyNormalSuperArmorRate = (float)e.normalSuperArmorRate;
		p.enemyAttacksSuperArmorRate = (float)e.attacksSuperArmorRate;
		p.enemySkillSuperArmorRate = (float)e.skillSuperArmorRate;
		p.skillCriticalProbability = (float)e.skillCriticalProbability;
		p.invokeSkillProbability = (float)e.invokeSkillProbability;
		p.skillIntervalTime = (float)e.skillIntervalTime;
		p.counterThresholdComboOngoingTime = (float)e.counterThresholdComboOngoingTime;
		return p;
	}

	private static void SetResistances(BattleUnitParameter p, int poison, int paralysis, int curse, int petrifaction, int darkness, int silence)
	{
		// Each resistance integer is cast straight to ResistanceLevel with no range check.
		p.poisonResistance = (ResistanceLevel)poison;
		p.paralysisResistance = (ResistanceLevel)paralysis;
		p.curseResistance = (ResistanceLevel)curse;
		p.petrifactionResistance = (ResistanceLevel)petrifaction;
		p.darknessResistance = (ResistanceLevel)darkness;
		p.silenceResistance = (ResistanceLevel)silence;
	}

	private BattleUnitData ToEnemy(EnemyModel e, BattleDataModel model)
	{
		return new BattleUnitData { prefab = LoadAsset(e.category, e.name) as GameObject, parameter = ToEnemyParameter(e, model) };
	}

	/// <summary>
	/// The optional enemy is used only when it is an OptionalEnemy with a positive master ID.
	/// </summary>
	private Wave ToWave(WaveModel w, BattleDataModel model)
	{
		var wave = new Wave();
		var drops = new List<ItemData>();
		wave.enemies = new BattleUnitData[w.enemy.Length];
		for (int i = 0; i < w.enemy.Length; i++)
		{
			wave.enemies[i] = ToEnemy(w.enemy[i], model);
			// dropItems is never null here because ToItems returns an empty array for missing
			// drops, so AddRange always has a list.
			drops.AddRange(wave.enemies[i].parameter.dropItems);
		}
		wave.dropItems = drops.ToArray();
		var optional = w.optionalEnemy as OptionalEnemy;
		if (optional != null && optional.enemyMstId > 0)
		{
			wave.optionalEnemy = ToEnemy(optional, model);
			// The server sends a percentage, e.g. 25 becomes 0.25.
			wave.optionalEnemyAppearProbability = optional.appearProbability / 100f;
		}
		return wave;
	}

	private void AddSpEnemies(List<BattleUnitData_SpEnemy> list, EnemyModel[] enemies, bool force, BattleDataModel model)
	{
		// A null list adds nothing; force marks the enemies that came from the forced list.
		if (enemies == null) return;
		foreach (var e in enemies)
		{
			list.Add(new BattleUnitData_SpEnemy {
				prefab = LoadAsset(e.category, e.name) as GameObject,
				parameter = ToEnemyParameter(e, model),
				appearDistance = e.appearDistance,
				forceAppear = force,
			});
		}
	}

	private static ItemData[] ToItems(DropItemModel[] items)
	{
		// For a missing list, an empty array is returned instead of null. dropRate is a
		// percentage, e.g. 50 becomes 0.5.
		if (items == null) return new ItemData[0];
		return Array.ConvertAll(items, i => new ItemData {
			dropItemMstId = i.dropItemMstId, type = (ItemType)i.itemType, id = i.itemId, unitImg = i.unitImg, dropRate = i.dropRate / 100f });
	}

	private static UnitSkillCommand[] ToSkills(SkillCommandsModel[] commands)
	{
		// Null commands give null, but a null condition or effect list inside a command becomes an
		// empty array; each command's skillCommand must be present.
		if (commands == null) return null;
		return Array.ConvertAll(commands, c => new UnitSkillCommand {
			conditionList = Array.ConvertAll(c.skillCommand.conditionList ?? new SkillConditionModel[0], ToCondition),
			effectList = Array.ConvertAll(c.skillCommand.effectList ?? new SkillEffectModel[0], ToEffect),
		});
	}

	private static UnitSkillCondition ToCondition(SkillConditionModel m)
	{
		return new UnitSkillCondition {
			evaluateTerm = (UnitSkillEvaluateTerm)m.evaluateTerm,
			targetType = (UnitSkillTargetType)m.obj,
			property = (UnitSkillEvaluateProperty)m.property,
			compareValue = m.compareValue,
			compareHow = (UnitSkillCompareHow)m.compareHow,
			type = (UnitSkillType)m.type,
		};
	}

	private static UnitSkillEffect ToEffect(SkillEffectModel m)
	{
		// Field and rarity limits stay plain integer sets and, like ToSet, keep null as meaning no
		// limit.
		return new UnitSkillEffect {
			targetType = (UnitSkillTargetType)m.obj,
			attributeLimits = ToSet<UnitBattleAttribute>(m.attributeLimits),
			battleTypeLimits = ToSet<UnitBattleType>(m.battleTypeLimits),
			moveTypeLimits = ToSet<MoveType>(m.moveTypeLimits),
			jobLimits = ToSet<JobType>(m.jobLimits),
			fieldLimits = m.fieldLimits == null ? null : new HashSet<int>(m.fieldLimits),
			rarityLimits = m.rarityLimits == null ? null : new HashSet<int>(m.rarityLimits),
			property = (UnitSkillEffectProperty)m.property,
			reflectValue = m.reflectValue,
			reflectHow = (UnitSkillReflectHow)m.reflectHow,
			type = (UnitSkillType)m.type,
		};
	}

	// null は制限なし
	private static HashSet<T> ToSet<T>(int[] values)
	{
		if (values == null) return null;
		var set = new HashSet<T>();
		// Enum.ToObject accepts integers with no named member, so unknown server values become
		// unnamed enum values rather than errors; duplicate values collapse into one entry.
		foreach (var v in values) set.Add((T)Enum.ToObject(typeof(T), v));
		return set;
	}
}
