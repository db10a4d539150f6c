using UnityEngine;
using Xunit;

public class BattleTests
{
	static BattleUnit MakeUnit(string name)
	{
		// What a unit prefab carries: body, physics, animator, voice and the unit's settings.
		var go = new GameObject(name);
		go.AddComponent<BoxCollider2D>();
		go.AddComponent<Rigidbody2D>();
		go.AddComponent<Animator>().Play("idle");
		go.AddComponent<UnitVoice>();
		var unit = go.AddComponent<BattleUnit>();
		unit.aiSetting = new UnitAISetting();
		unit.animationSetting = new UnitAnimationSetting();
		unit.bodyEffects = new GameObject[0];
		var sprite = new GameObject("Sprite");
		sprite.transform.parent = go.transform;
		unit.spriteRenderer = sprite.AddComponent<SpriteRenderer>();
		return unit;
	}

	[Fact]
	public void AttackLowersTargetHpByDamageRule()
	{
		// Battle data as the server sends it: one player (server slot 1), one wave with one enemy.
		var model = ScriptableObject.CreateInstance<BattleDataModel>();
		model.battleType = (int)BattleType.Normal;
		var player = ScriptableObject.CreateInstance<PartyUnitDetailModel>();
		player.unitDataId = 1; player.hp = 500; player.attack = 300; player.defense = 100; player.speed = 3;
		player.attribute = (int)UnitBattleAttribute.Water;
		model.partyUnit = new[] { ScriptableObject.CreateInstance<PartyUnitDetailModel>(), player };
		var enemy = ScriptableObject.CreateInstance<EnemyModel>();
		enemy.enemyMstId = 7; enemy.hp = 1000; enemy.attack = 100; enemy.defense = 50; enemy.speed = 2;
		enemy.attribute = (int)UnitBattleAttribute.Fire;
		var wave = ScriptableObject.CreateInstance<WaveModel>();
		wave.enemy = new[] { enemy };
		model.wave = new[] { wave };
		var ss = ScriptableObject.CreateInstance<BattleSettingModel>();
		ss.damageCoefficientAlpha = 1000; ss.damageCoefficientBeta = 0.93;
		ss.attackDamageFactor = 0.2; ss.defendDamageFactor = 0.2; ss.baseDamageFactor = 0.03;
		ss.randomFactorFrom = 1; ss.randomFactorTo = 1; ss.criticalDamageFactor = 2;
		ss.damageMinWhenValueIsMinus = 10; ss.damageMaxWhenValueIsMinus = 10;
		ss.attributeUpFactor = 1.5; ss.attributeDownFactor = 0.5; ss.comboFactorThreshold = 250;
		model.setting = ss;

		var startData = new BattleStartData();
		startData.SetFromOnlineData(model, false);

		// The battle context as the battle page builds it, with the server's settings applied.
		var setting = new BattlePageSetting {
			AI = new AISetting(), dropItem = new DropItemSetting(), combo = new ComboSetting(),
			spMode = new BattlePageSetting.SpModeSetting(), badStatus = new BattlePageSetting.BadStatusSetting(),
			damageText = new DamageTextSetting(),
		};
		setting.InitStatics();
		var context = new BattleContext { setting = setting, startData = startData, useServerValues = true };
		context.ApplyServerSetting();
		context.runtimeSetting = new BattlePageRuntimeSetting();
		context.ResetRuntimeSetting();
		context.useServerValues = false; // these stand-in units carry no prefab AI components to overwrite
		var stage = new GameObject("stage").AddComponent<BattleStage>();
		stage.enabled = false;
		stage.ground = new GameObject("ground");
		context.stage = stage;

		var hero = MakeUnit("hero");
		hero.Init(UnitType.Player, startData.players[3].parameter, context, BattleUnitMode.INACTIVE);
		var foe = MakeUnit("foe");
		foe.Init(UnitType.Enemy, startData.waves[0].enemies[0].parameter, context, BattleUnitMode.INACTIVE);
		EngineLoop.RunFrame();
		Assert.Contains(hero, context.players);
		Assert.Contains(foe, context.enemies);

		// The hero's attack range touches the foe.
		var range = new GameObject("attack range");
		range.SetActive(false);
		range.transform.parent = hero.transform;
		range.AddComponent<BoxCollider2D>().isTrigger = true;
		var trigger = range.AddComponent<AttackRangeTrigger>();
		trigger.unit = hero;
		trigger.targetType = AttackRangeTrigger.TargetType.WithinOthers;
		trigger.damageType = AttackRangeTrigger.DamageType.Attack;
		trigger.attackFactor = 1f;
		range.SetActive(true);
		foe.SendMessage("OnTriggerEnter2D", range.GetComponent<Collider2D>());

		// Rule: ((atk+def)*base + atk*atkF - def*defF) * random * beta^(def/alpha) * factor * attribute
		// = (350*0.03 + 60 - 10) * 1 * 0.93^0.05 * 1 * 1.5 (water beats fire) = 90.4 -> 90
		Assert.Equal(1000 - 90, foe.unitContext.parameter.hp);
		Assert.Equal(500, hero.unitContext.parameter.hp);
		Assert.Equal(90, context.endData.maxDamage);
	}
}
