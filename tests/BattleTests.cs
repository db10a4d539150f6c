using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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

	// Stands in for what a unit prefab's animator controller and clips do, and for 2D trigger physics:
	// the "State" parameter picks the state (an attack plays out first), the middle of an attack clip
	// switches the attack range on, bodies move by their velocity and overlapping triggers are told.
	class PrefabMotion : MonoBehaviour
	{
		static readonly FieldInfo Params = typeof(Animator).GetField("parameters", BindingFlags.NonPublic | BindingFlags.Instance);
		static readonly Dictionary<int, string> Names = new Dictionary<int, string> {
			{ 10, "forward" }, { 20, "back" }, { 30, "attack" }, { 31, "attack_air" }, { 32, "attack2" }, { 33, "attack3" }, { 40, "skill" },
			{ 60, "damage" }, { 61, "damage" }, { 70, "die" }, { 80, "appear" }, { 90, "damage_end" } };
		static readonly HashSet<string> Once = new HashSet<string> { "attack", "attack2", "attack3", "skill", "damage", "appear" };
		public GameObject attackRange;
		public static List<string> Log = new List<string>();
		public static int Frames;
		int n;
		readonly HashSet<Collider2D> inside = new HashSet<Collider2D>();

		void LateUpdate()
		{
			Frames++;
			var animator = GetComponent<Animator>();
			object value;
			int state = ((Dictionary<int, object>)Params.GetValue(animator)).TryGetValue(Animator.StringToHash("State"), out value) ? (int)value : 0;
			string name;
			if (!Names.TryGetValue(state, out name)) name = "idle";
			var info = animator.GetCurrentAnimatorStateInfo(0);
			string current = Names.Values.Concat(new[] { "idle" }).FirstOrDefault(n => Animator.StringToHash("Base Layer." + n) == info.nameHash);
			var bu = GetComponent<BattleUnit>();
			if (bu.battleContext.waveNumber == 2 && n++ % 30 == 0 && Log.Count < 40) Log.Add("W2 " + name + " cur=" + current + " t=" + info.normalizedTime + " ph=" + typeof(NormalAI).GetField("phase", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GetComponent<NormalAI>()) + " en=" + GetComponent<NormalAI>().enabled + " x=" + transform.position.x + " sc=" + transform.localScale.x + " time=" + Time.time + " an=" + animator.enabled);
			bool playing = current != null && Once.Contains(current) && info.normalizedTime < 1f;
			if (current != name && (!playing || name == "damage" || name == "die")) { animator.Play(name); if (Log.Count < 60 && GetComponent<BattleUnit>().unitContext.parameter.hp == 0) Log.Add(gameObject.GetInstanceID() + " " + current + "->" + name + " x=" + transform.position.x + " t=" + Time.time); }
			bool attacking = current != null && current.StartsWith("attack") && info.normalizedTime > 0.4f && info.normalizedTime < 0.6f;
			if (attackRange != null && attackRange.activeSelf != attacking) attackRange.SetActive(attacking);

			// The engine loop has no physics step: the unit's enabled behaviours get their FixedUpdate here.
			foreach (var behaviour in GetComponents<MonoBehaviour>().Where(b => b.enabled))
			{
				for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
				{
					var fixedUpdate = type.GetMethod("FixedUpdate", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
					if (fixedUpdate != null) { fixedUpdate.Invoke(behaviour, null); break; }
				}
			}
			var body = GetComponent<Rigidbody2D>();
			transform.position += (Vector3)body.velocity * Time.deltaTime;
			foreach (var trigger in FindObjectsOfType<BoxCollider2D>().Where(c => c.isTrigger && c.transform.parent != transform).Union(inside.OfType<BoxCollider2D>()).ToArray())
			{
				bool overlap = trigger && trigger.enabled && trigger.gameObject.activeInHierarchy && Overlap(trigger, GetComponent<BoxCollider2D>());
				if (overlap == inside.Contains(trigger)) continue;
				if (overlap) inside.Add(trigger); else inside.Remove(trigger);
				string message = overlap ? "OnTriggerEnter2D" : "OnTriggerExit2D";
				if (overlap && trigger.GetComponent<AttackRangeTrigger>() != null) Hits++;
				gameObject.SendMessage(message, trigger, SendMessageOptions.DontRequireReceiver);
				trigger.gameObject.SendMessage(message, GetComponent<BoxCollider2D>(), SendMessageOptions.DontRequireReceiver);
			}
		}

		static bool Overlap(BoxCollider2D a, BoxCollider2D b)
		{
			float ax = a.transform.TransformPoint(a.center).x, bx = b.transform.TransformPoint(b.center).x;
			return Mathf.Abs(ax - bx) <= (a.size.x * Mathf.Abs(a.transform.lossyScale.x) + b.size.x * Mathf.Abs(b.transform.lossyScale.x)) / 2f;
		}
	}

	// Prefabs are assets: kept under an inactive holder they do not run; their copies do.
	static GameObject prefabs;
	static GameObject Prefabs
	{
		get {
			if (prefabs == null) { prefabs = new GameObject("prefabs"); prefabs.SetActive(false); }
			return prefabs;
		}
	}

	// A fighter prefab: a melee AI, its target range, an attack range its clip switches on, effects.
	static GameObject MakeFighter(string name, float superArmor = 0f)
	{
		var unit = MakeUnit(name);
		var go = unit.gameObject;
		go.transform.parent = Prefabs.transform;
		var ai = go.AddComponent<ShortPhysicNormalAI>();
		ai.attackMotionWeight = new[] { 1 };
		ai.attackIntervalTimeFrom = ai.attackIntervalTimeTo = 0.2f;
		ai.backStepCountWeight = new[] { 1 };
		ai.playerNormalSuperArmorRate = superArmor;
		ai.playerAttacksSuperArmorRate = new[] { superArmor };
		var target = new GameObject("target range");
		target.transform.parent = go.transform;
		var targetBox = target.AddComponent<BoxCollider2D>();
		targetBox.isTrigger = true; targetBox.size = new Vector2(2f, 1f); targetBox.center = new Vector2(1f, 0f);
		ai.attackTargetRange = target.AddComponent<TargetRangeTrigger>();
		ai.attackTargetRange.unit = unit;
		var range = new GameObject("attack range");
		range.SetActive(false);
		range.transform.parent = go.transform;
		var rangeBox = range.AddComponent<BoxCollider2D>();
		rangeBox.isTrigger = true; rangeBox.size = new Vector2(2f, 1f); rangeBox.center = new Vector2(1f, 0f);
		var attack = range.AddComponent<AttackRangeTrigger>();
		attack.unit = unit;
		attack.healBadStatus = new AttackRangeTrigger.HealBadStatus[0];
		attack.targetType = AttackRangeTrigger.TargetType.WithinOthers;
		attack.attackFactor = 1f;
		go.AddComponent<PrefabMotion>().attackRange = range;
		var component = new GameObject("component");
		component.transform.parent = go.transform;
		var self = new GameObject("self effect");
		self.SetActive(false);
		self.transform.parent = component.transform;
		component.AddComponent<UnitComponent>().selfEffect = self.AddComponent<BattleUnitEffect>();
		var die = new GameObject("die effect");
		die.transform.parent = Prefabs.transform;
		die.AddComponent<ParticleSystem>().duration = 0.5f;
		die.GetComponent<ParticleSystem>().startLifetime = 0f;
		die.AddComponent<AutoDestoryParticle>();
		go.AddComponent<UnitEffect>().dieEffectPrefab = die;
		return go;
	}

	// A drop item prefab: a recovery item flies to its target's trigger, a reward item to the box.
	static GameObject MakeItem(bool recovery)
	{
		var go = new GameObject("item");
		go.transform.parent = Prefabs.transform;
		go.AddComponent<BoxCollider2D>().isTrigger = true;
		if (!recovery) { go.AddComponent<KillRewardItem>(); return go; }
		var trigger = new GameObject("trigger");
		trigger.transform.parent = go.transform;
		trigger.AddComponent<BoxCollider2D>().isTrigger = true;
		go.AddComponent<RecoveryItem>().trigger = trigger.AddComponent<RecoveryItemRangeTrigger>();
		return go;
	}

	static Transform[] Slots(GameObject stage, params float[] xs)
	{
		return xs.Select(x => { var t = new GameObject("slot").transform; t.parent = stage.transform; t.position = new Vector3(x, 0f, 0f); return t; }).ToArray();
	}

	static int Hits;
	[Fact]
	public void WaveWonByAiOnFrameLoop()
	{
		// Battle data from the server, as BattlePreTask hands it to the battle page.
		BattleDataModel model;
		if (System.Environment.GetEnvironmentVariable("DBGB") == null) {
		TestGame.Start();
		BattleSelectedModel selected = BattleSelectedModel.Get();
		selected.battleType = BattleType.Normal;
		selected.questId = 1; selected.questStepId = 11; selected.IsPendingBattle = false;
		selected.partyDataId = 1;
		TestGame.Switch("battle_page", new BattlePreTask());
		model = TestGame.Model<BattleDataModel>();
		Assert.Equal(11, model.questStepId);
		} else {
			model = ScriptableObject.CreateInstance<BattleDataModel>();
			var pl = ScriptableObject.CreateInstance<PartyUnitDetailModel>();
			pl.unitDataId = 1; pl.hp = 500; pl.attack = 300; pl.defense = 100; pl.speed = 3; pl.name = "p1"; pl.skillCommands = new SkillCommandsModel[0];
			model.partyUnit = new[] { ScriptableObject.CreateInstance<PartyUnitDetailModel>(), pl, pl };
			model.wave = new[] { 1, 2 }.Select(w => { var wv = ScriptableObject.CreateInstance<WaveModel>(); wv.enemy = new[] { 1, 2 }.Select(e => { var en = ScriptableObject.CreateInstance<EnemyModel>(); en.enemyMstId = e; en.hp = 400; en.attack = 40; en.defense = 20; en.speed = 2; en.name = "e" + e; en.dropItem = new DropItemModel[0]; return en; }).ToArray(); return wv; }).ToArray();
			var ss = ScriptableObject.CreateInstance<BattleSettingModel>();
			ss.attackDamageFactor = 1; ss.defendDamageFactor = 0.5; ss.randomFactorFrom = 0.9; ss.randomFactorTo = 1.1; ss.baseDamageFactor = 1; ss.damageCoefficientAlpha = 1; ss.damageMinWhenValueIsMinus = 1; ss.damageMaxWhenValueIsMinus = 10; ss.attributeUpFactor = 1.5; ss.attributeDownFactor = 0.75; ss.attributeUpperUpFactor = 2; ss.attributeUpperDownFactor = 0.5; ss.attributeSameTypeUpFactor = 1; ss.attributeSameTypeDownFactor = 1; ss.comboFactorThreshold = 10;
			model.setting = ss;
		}

		// The placeholder bundles hold no prefabs: the stage and units are built here.
		var startData = new BattleStartData();
		startData.SetFromOnlineData(model, false);
		var stage = new GameObject("stage prefab");
		stage.transform.parent = Prefabs.transform;
		var battleStage = stage.AddComponent<BattleStage>();
		battleStage.ground = new GameObject("ground");
		battleStage.ground.transform.parent = stage.transform;
		battleStage.playersPosition = Slots(stage, -1.5f, -2f, -2.5f, -3f);
		battleStage.enemiesPosition = Slots(stage, 1.5f, 2f, 2.5f);
		battleStage.panels = new BattleStage.StagePanel[0];
		battleStage.walls = Slots(stage, -10f, 10f).Select((t, i) => { t.gameObject.AddComponent<StageWall>().type = (StageWall.WallType)i; return t.gameObject; }).ToArray();
		battleStage.offscreenPoints = new OffscreenPoint[0];
		startData.stage = stage;
		foreach (var unit in startData.players.Where(u => u != null)) unit.prefab = MakeFighter(unit.parameter.name, 1f);
		foreach (var unit in startData.waves.SelectMany(w => w.enemies)) unit.prefab = MakeFighter(unit.parameter.name);

		// The battle page, as its onOpen builds the context and starts the loader.
		var page = new GameObject("battle_page");
		var loader = page.AddComponent<BattleObjectLoader>();
		loader.playArea = new GameObject("play area");
		loader.startEffect = new GameObject("start effect");
		loader.winEffect = new GameObject("win effect");
		loader.winEffect.AddComponent<Animation>();
		var setting = new BattlePageSetting {
			AI = new AISetting(), dropItem = new DropItemSetting(), combo = new ComboSetting(), stage = new BattlePageSetting.StageSetting(),
			spMode = new BattlePageSetting.SpModeSetting(), badStatus = new BattlePageSetting.BadStatusSetting(), damageText = new DamageTextSetting {
				normal = new DamageTypeSetting(), heal = new DamageTypeSetting(), protect = new DamageTypeSetting(), upDamage = new DamageTypeSetting(), downDamage = new DamageTypeSetting(),
				critical = new DamageTypeSetting(), poison = new DamageTypeSetting(), curse = new DamageTypeSetting(), miss = new DamageTypeSetting() },
			shadow = new ShadowSetting(), hpBar = new HpBarSetting(), field = new BattlePageSetting.FieldSetting(), targetUnit = new TargetUnitSetting { enable = false }, armorBreak = new ArmorBreakSetting(),
		};
		setting.InitStatics();
		setting.damageText.damageTextPrefab = new GameObject("damage text");
		setting.damageText.damageTextPrefab.transform.parent = Prefabs.transform;
		var font = setting.damageText.damageTextPrefab.AddComponent<DamageTextFactory>().font = setting.damageText.damageTextPrefab.AddComponent<UIFont>();
		font.dynamicFont = new Font();
		setting.dropItem.killRewardItemPrefab = MakeItem(false);
		setting.dropItem.powerNormalItemPrefab = setting.dropItem.powerCompleteItemPrefab = setting.dropItem.hpItemPrefab = MakeItem(true);
		var camera = new GameObject("camera").AddComponent<BattleCamera>();
		camera.gameObject.AddComponent<Camera>();
		var ui = new GameObject("ui").AddComponent<BattleUI>();
		ui.uiCamera = ui.gameObject.AddComponent<Camera>();
		ui.boxImage = new GameObject("box").AddComponent<UISprite>();
		ui.comboCounter = new GameObject("combo").AddComponent<UILabel>();
		ui.rewardItemCountLabel = new GameObject("reward").AddComponent<UILabel>();
		ui.thumbnails = new BattleThumbnail[0];
		camera.enabled = false;
		camera.stageFilterAnimation = new GameObject("filter").AddComponent<Animation>();
		var context = new BattleContext { setting = setting, startData = startData, useServerValues = false, rootObject = page, mainCamera = camera, ui = ui, surfaceEffectCamera = new GameObject("surface") };
		context.ApplyServerSetting();
		context.runtimeSetting = new BattlePageRuntimeSetting();
		context.ResetRuntimeSetting();
		bool won = false;
		context.OnWinBattle += () => won = true;
		loader.LoadInitial(startData, context);
		context.OnRemoveUnit += u => { if (PrefabMotion.Log.Count < 60) PrefabMotion.Log.Add("RM " + u.name + " hp=" + u.unitContext.parameter.hp + " x=" + u.transform.position.x + " " + System.Environment.StackTrace.Replace("\n", "|").Substring(0, 1200)); };
		ui.Init(context);
		EngineLoop.RunFrame();
		Assert.Equal(startData.players.Count(u => u != null), context.players.Count);

		int enemies = startData.waves.Sum(w => w.enemies.Length);
		EngineLoop.RunUntil(() => won, 20000);
		string dbg = string.Join(";", startData.players.Where(x => x != null).Concat(startData.waves.SelectMany(w => w.enemies)).Select(x => x.parameter.hp + "/" + x.parameter.attack + "/" + x.parameter.defence + "/" + x.parameter.speed + "/" + x.parameter.attribute)) + " maxd=" + context.endData.maxDamage + "\n";
		foreach (var u in context.all) dbg += "DBG " + u.name + " hp=" + u.unitContext.parameter.hp + " mode=" + u.brain.mode + " x=" + u.transform.position.x + " st=" + u.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash + " t=" + Time.time + " wave=" + context.waveNumber + " pm=" + (u.GetComponent<PrefabMotion>() != null) + " frames=" + PrefabMotion.Frames + " log=" + PrefabMotion.Log.Count + " die=" + (u.GetComponent<DieActions>() != null) + " aw=" + context.inAnotherWorld + " inv=" + u.unitContext.invincibleMode + " ok=" + u.unitContext.parameter.allowOverKill + " miss=" + u.unitContext.IsMissMyHit() + " bs=" + u.unitContext.parameter.badStatus + " hits=" + Hits + " sp=" + string.Join(",", ((Dictionary<int, object>)typeof(Animator).GetField("parameters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(u.GetComponent<Animator>())).Values) + " nt=" + u.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime + " spd=" + u.GetComponent<Animator>().speed + " fin=" + u.unitContext.parameter.damageMotionFinishTime + " v=" + u.rigidbody2D.velocity + " h=" + u.height + " ai=" + string.Join(",", u.GetComponents<UnitAIBase>().Select(a => a.GetType().Name + ":" + a.enabled)) + " phase=" + typeof(NormalAI).GetField("phase", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(u.GetComponent<NormalAI>()) + " req=" + typeof(UnitAIBase).GetField("existsFinishModeRequest", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(u.GetComponent<NormalAI>()) + "\n";
		Assert.True(won, dbg + string.Join("\n", PrefabMotion.Log));
		Assert.Equal(startData.waveCount, context.waveNumber);
		Assert.Empty(context.enemies);
		Assert.True(context.endData.maxDamage > 0);
		Object.Destroy(page);
	}
}
