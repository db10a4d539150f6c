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
		unit.uiParameter = new BattleUnitUIParameter();
		unit.bodyEffects = new GameObject[0];
		var sprite = new GameObject("Sprite");
		sprite.transform.parent = go.transform;
		unit.spriteRenderer = sprite.AddComponent<SpriteRenderer>();
		return unit;
	}

	// One player and one enemy of the server's battle data, in the context the battle page builds.
	static BattleContext Duel(out BattleUnit hero, out BattleUnit foe)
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

		hero = MakeUnit("hero");
		hero.Init(UnitType.Player, startData.players[3].parameter, context, BattleUnitMode.INACTIVE);
		foe = MakeUnit("foe");
		foe.Init(UnitType.Enemy, startData.waves[0].enemies[0].parameter, context, BattleUnitMode.INACTIVE);
		EngineLoop.RunFrame();
		return context;
	}

	// The hero's attack range, switched on where it touches the foe.
	static AttackRangeTrigger Hit(BattleUnit hero, BattleUnit foe, BadStatus badStatus = BadStatus.None)
	{
		var range = new GameObject("attack range");
		range.SetActive(false);
		range.transform.parent = hero.transform;
		range.AddComponent<BoxCollider2D>().isTrigger = true;
		var trigger = range.AddComponent<AttackRangeTrigger>();
		trigger.unit = hero;
		trigger.targetType = AttackRangeTrigger.TargetType.WithinOthers;
		trigger.damageType = AttackRangeTrigger.DamageType.Attack;
		trigger.attackFactor = 1f;
		trigger.badStatus = badStatus;
		trigger.badStatusProbability = 1f;
		trigger.healBadStatus = new AttackRangeTrigger.HealBadStatus[0];
		range.SetActive(true);
		foe.SendMessage("OnTriggerEnter2D", range.GetComponent<Collider2D>());
		return trigger;
	}

	[Fact]
	public void AttackLowersTargetHpByDamageRule()
	{
		BattleUnit hero, foe;
		var context = Duel(out hero, out foe);
		Assert.Contains(hero, context.players);
		Assert.Contains(foe, context.enemies);

		Hit(hero, foe);

		// Rule: ((atk+def)*base + atk*atkF - def*defF) * random * beta^(def/alpha) * factor * attribute
		// = (350*0.03 + 60 - 10) * 1 * 0.93^0.05 * 1 * 1.5 (water beats fire) = 90.4 -> 90
		Assert.Equal(1000 - 90, foe.unitContext.parameter.hp);
		Assert.Equal(500, hero.unitContext.parameter.hp);
		Assert.Equal(90, context.endData.maxDamage);
	}

	// Stands in for what a unit prefab's animator controller and clips do, and for 2D trigger physics:
	// the "State" parameter picks the state (an attack plays out first, a die clip into the destory state), the middle of an attack clip
	// switches the attack range on, bodies move by their velocity and overlapping triggers are told.
	class PrefabMotion : MonoBehaviour
	{
		static readonly FieldInfo Params = typeof(Animator).GetField("parameters", BindingFlags.NonPublic | BindingFlags.Instance);
		static readonly Dictionary<int, string> Names = new Dictionary<int, string> {
			{ 10, "forward" }, { 20, "back" }, { 30, "attack" }, { 31, "attack_air" }, { 32, "attack2" }, { 33, "attack3" }, { 40, "skill" },
			{ 60, "damage" }, { 61, "damage" }, { 70, "die" }, { 80, "appear" }, { 90, "damage_end" }, { 50, "ultraskill_start" }, { 51, "ultraskill" } };
		static readonly HashSet<string> Once = new HashSet<string> { "attack", "attack2", "attack3", "skill", "damage", "appear", "ultraskill_start", "ultraskill" };
		public GameObject attackRange;
		// The skill's and the ultra skill's ranges, which the middle of their clips switches on.
		public GameObject skillRange, ultraRange;
		readonly HashSet<Collider2D> inside = new HashSet<Collider2D>();

		void LateUpdate()
		{
			var animator = GetComponent<Animator>();
			object value;
			int state = ((Dictionary<int, object>)Params.GetValue(animator)).TryGetValue(Animator.StringToHash("State"), out value) ? (int)value : 0;
			string name;
			if (!Names.TryGetValue(state, out name)) name = "idle";
			var info = animator.GetCurrentAnimatorStateInfo(0);
			string current = Names.Values.Concat(new[] { "idle" }).FirstOrDefault(n => Animator.StringToHash("Base Layer." + n) == info.nameHash);
			bool playing = current != null && Once.Contains(current) && info.normalizedTime < 1f;
			// A die clip plays out into the destory state, where the unit stays.
			bool dying = current == "die" || info.nameHash == Animator.StringToHash("Base Layer.destory");
			if (current == "die" && info.normalizedTime >= 1f) animator.Play("destory");
			else if (!dying && current != name && (!playing || name == "damage" || name == "die")) animator.Play(name);
			bool attacking = current != null && current.StartsWith("attack") && info.normalizedTime > 0.4f && info.normalizedTime < 0.6f;
			if (attackRange != null && attackRange.activeSelf != attacking) attackRange.SetActive(attacking);
			bool middle = info.normalizedTime > 0.4f && info.normalizedTime < 0.6f;
			if (skillRange != null && skillRange.activeSelf != (current == "skill" && middle)) skillRange.SetActive(current == "skill" && middle);
			if (ultraRange != null && ultraRange.activeSelf != (current == "ultraskill" && middle)) ultraRange.SetActive(current == "ultraskill" && middle);

			var body = GetComponent<Rigidbody2D>();
			transform.position += (Vector3)body.velocity * Time.deltaTime;
			foreach (var trigger in FindObjectsOfType<BoxCollider2D>().Where(c => c.isTrigger && c.transform.parent != transform).Union(inside.OfType<BoxCollider2D>()).ToArray())
			{
				bool overlap = trigger && trigger.enabled && trigger.gameObject.activeInHierarchy && Overlap(trigger, GetComponent<BoxCollider2D>());
				if (overlap == inside.Contains(trigger)) continue;
				if (overlap) inside.Add(trigger); else inside.Remove(trigger);
				string message = overlap ? "OnTriggerEnter2D" : "OnTriggerExit2D";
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

	// An effect's animation that plays its clip once it is shown, as the effect prefabs' animations do.
	class PlaysItsClip : MonoBehaviour
	{
		void Awake() { GetComponent<Animation>().Play(); }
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

	// A target range under a unit, as its AIs find their targets by.
	static TargetRangeTrigger TargetRange(BattleUnit unit)
	{
		var target = new GameObject("target range");
		target.transform.parent = unit.transform;
		var box = target.AddComponent<BoxCollider2D>();
		box.isTrigger = true; box.size = new Vector2(2f, 1f); box.center = new Vector2(1f, 0f);
		var range = target.AddComponent<TargetRangeTrigger>();
		range.unit = unit;
		return range;
	}

	// An attack range of this factor under a unit, off until a clip switches it on.
	static GameObject AttackRange(BattleUnitBase unit, float factor)
	{
		var range = new GameObject("attack range");
		range.SetActive(false);
		range.transform.parent = unit.transform;
		var box = range.AddComponent<BoxCollider2D>();
		box.isTrigger = true; box.size = new Vector2(2f, 1f); box.center = new Vector2(1f, 0f);
		var attack = range.AddComponent<AttackRangeTrigger>();
		attack.unit = unit;
		attack.healBadStatus = new AttackRangeTrigger.HealBadStatus[0];
		attack.targetType = AttackRangeTrigger.TargetType.WithinOthers;
		attack.attackFactor = factor;
		return range;
	}

	// A fighter prefab: a melee AI, its target range, an attack range its clip switches on, effects; with `skills`, also the skill and
	// ultra skill AIs (a light skill, a heavy ultra skill), their ranges, and the ultra skill's cut-in and camera effects.
	static GameObject MakeFighter(string name, float superArmor = 0f, bool skills = false)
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
		ai.attackTargetRange = TargetRange(unit);
		go.AddComponent<PrefabMotion>().attackRange = AttackRange(unit, 1f);
		var component = new GameObject("component");
		component.transform.parent = go.transform;
		var self = new GameObject("self effect");
		self.SetActive(false);
		self.transform.parent = component.transform;
		component.AddComponent<UnitComponent>().selfEffect = self.AddComponent<BattleUnitEffect>();
		var die = new GameObject("die effect");
		die.transform.parent = Prefabs.transform;
		die.AddComponent<ParticleSystem>();
		die.AddComponent<AutoDestoryParticle>();
		go.AddComponent<UnitEffect>().dieEffectPrefab = die;
		if (skills) {
			// Each AI readies and suspends its own target range.
			var skill = go.AddComponent<ShortPhysicSkillAI>();
			skill.attackTargetRange = skill.airTargetRange = TargetRange(unit);
			go.AddComponent<ShortPhysicUltraSkillAI>().attackTargetRange = TargetRange(unit);
			go.GetComponent<PrefabMotion>().skillRange = AttackRange(unit, 0.2f);
			go.GetComponent<PrefabMotion>().ultraRange = AttackRange(unit, 20f);
			var effects = component.GetComponent<UnitComponent>();
			effects.cameraEffect = TestGame.Child(component, "camera effect", typeof(CameraEffect)).GetComponent<CameraEffect>();
			effects.ultraSkillEffect = TestGame.Child(component, "ultra skill effect", typeof(UltraSkillEffect)).GetComponent<UltraSkillEffect>();
			effects.cameraEffect.gameObject.SetActive(false);
			effects.ultraSkillEffect.gameObject.SetActive(false);
			effects.ultraSkillEffect.otherWorldlyEffects = new GameObject[0];
			effects.ultraSkillEffect.cutinPrefab = new GameObject("cutin");
			effects.ultraSkillEffect.cutinPrefab.transform.parent = Prefabs.transform;
			TestGame.Fill(effects.ultraSkillEffect.cutinPrefab.AddComponent<CutinEffect>());
		}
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

	// Stands in for what a giant boss prefab's animator controller and clips do, and for 2D trigger physics on its parts: an attack that
	// the "State" parameter asks plays on the "Attack" layer (its range on mid-clip) and goes back to neutral at its end; each part's
	// body and the triggers it overlaps are told. It keeps the "State" values it saw: the controller plays a part's die clip only if it sees
	// that part's die state.
	class BossMotion : MonoBehaviour
	{
		static readonly FieldInfo Params = typeof(Animator).GetField("parameters", BindingFlags.NonPublic | BindingFlags.Instance);
		static readonly Dictionary<int, string> Attacks = new[] { "left", "center", "right", "all" }.SelectMany((n, i) => Enumerable.Range(0, 3).Select(k => new { state = new[] { 10, 20, 30, 70 }[i] + k, name = n + "_attack" + k })).ToDictionary(a => a.state, a => "Attack." + a.name);
		static readonly int Neutral = Animator.StringToHash("Attack.neutral");
		public GameObject attackRange;
		public readonly HashSet<int> seen = new HashSet<int>();
		readonly HashSet<KeyValuePair<Collider2D, Collider2D>> inside = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

		void LateUpdate()
		{
			var animator = GetComponent<Animator>();
			object value;
			int state = ((Dictionary<int, object>)Params.GetValue(animator)).TryGetValue(Animator.StringToHash("State"), out value) ? (int)value : 0;
			seen.Add(state);
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(1);
			string attack;
			if (info.nameHash == Neutral || info.normalizedTime >= 1f) animator.Play(Attacks.TryGetValue(state, out attack) ? attack : "Attack.neutral", 1);
			info = animator.GetCurrentAnimatorStateInfo(1);
			attackRange.SetActive(info.nameHash != Neutral && info.normalizedTime > 0.4f && info.normalizedTime < 0.6f);

			BoxCollider2D[] own = GetComponentsInChildren<BoxCollider2D>(true);
			foreach (BoxCollider2D body in GetComponentsInChildren<BattleBossPart>().Select(p => p.GetComponent<BoxCollider2D>()))
				foreach (BoxCollider2D trigger in FindObjectsOfType<BoxCollider2D>().Where(c => c.isTrigger && !own.Contains(c)).Union(inside.Where(p => p.Key == body).Select(p => (BoxCollider2D)p.Value)).ToArray())
				{
					var pair = new KeyValuePair<Collider2D, Collider2D>(body, trigger);
					bool overlap = trigger && trigger.enabled && trigger.gameObject.activeInHierarchy && body.enabled
						&& Mathf.Abs(trigger.transform.TransformPoint(trigger.center).x - body.transform.TransformPoint(body.center).x) <= (trigger.size.x + body.size.x) / 2f;
					if (overlap == inside.Contains(pair)) continue;
					if (overlap) inside.Add(pair); else inside.Remove(pair);
					string message = overlap ? "OnTriggerEnter2D" : "OnTriggerExit2D";
					body.gameObject.SendMessage(message, trigger, SendMessageOptions.DontRequireReceiver);
					trigger.gameObject.SendMessage(message, body, SendMessageOptions.DontRequireReceiver);
				}
		}
	}

	// A giant boss prefab: its three parts (bodies and unit components), one centre attack whose range reaches the party, its motion.
	static GameObject MakeGiantBoss()
	{
		var go = new GameObject("giant boss");
		go.transform.parent = Prefabs.transform;
		go.AddComponent<Animator>();
		go.AddComponent<Rigidbody2D>();
		var boss = go.AddComponent<BattleBoss>();
		boss.spriteList = new SpriteRenderer[0];
		BattleBossPart[] parts = new[] { BattleBossPart.PartType.LeftPart, BattleBossPart.PartType.Body, BattleBossPart.PartType.RightPart }.Select((type, i) => {
			var part = TestGame.Child(go, type.ToString(), typeof(BoxCollider2D)).AddComponent<BattleBossPart>();
			part.transform.localPosition = new Vector3(i - 1f, 0f, 0f);
			part.partType = type;
			part.spriteList = new SpriteRenderer[0];
			TestGame.Child(part.gameObject, "component", typeof(UnitComponent));
			return part;
		}).ToArray();
		boss.leftPart = parts[0]; boss.bodyPart = parts[1]; boss.rightPart = parts[2];
		var ai = go.AddComponent<BossNormalAI>();
		ai.leftAttacks = ai.rightAttacks = ai.allAttacks = new BossNormalAI.BossAttack[0];
		ai.centerAttacks = new[] { new BossNormalAI.BossAttack { weight = 1 } };
		var range = AttackRange(boss.bodyPart, 1f);
		var box = range.GetComponent<BoxCollider2D>();
		box.size = new Vector2(8f, 1f); box.center = new Vector2(-4f, 0f);
		go.AddComponent<BossMotion>().attackRange = range;
		return go;
	}

	static BattleSelectedModel SelectQuest()
	{
		TestGame.Start();
		BattleSelectedModel selected = BattleSelectedModel.Get();
		selected.battleType = BattleType.Normal;
		selected.questId = 1; selected.questStepId = 1; selected.questStepStatus = 1; selected.partyDataId = 1; selected.IsPendingBattle = false; selected.UseBoostItemList = string.Empty;
		return selected;
	}

	static Transform[] Slots(GameObject stage, params float[] xs)
	{
		return xs.Select(x => { var t = new GameObject("slot").transform; t.parent = stage.transform; t.position = new Vector3(x, 0f, 0f); return t; }).ToArray();
	}

	[Fact]
	public void BadStatusDealtByRuleAndWearsOff()
	{
		// "Change" is petrifaction: the hit unit grows heavy and takes more damage until it wears off.
		BattleUnit hero, foe;
		var context = Duel(out hero, out foe);
		context.setting.badStatus.petrifactionEffectiveTime = 1f;
		float mass = foe.rigidbody2D.mass;
		Hit(hero, foe, BadStatus.Change);
		EngineLoop.RunFrame();
		Assert.Equal(BadStatus.Petrifaction, foe.unitContext.parameter.badStatus.status);
		Assert.Equal(mass * 2f, foe.rigidbody2D.mass);
		Assert.Equal(1000 - 90, foe.unitContext.parameter.hp);
		Hit(hero, foe);
		Assert.Equal(1000 - 90 - 135, foe.unitContext.parameter.hp);

		Assert.True(EngineLoop.RunUntil(() => foe.unitContext.parameter.badStatus == null, 100));
		Assert.Equal(mass, foe.rigidbody2D.mass);
		Assert.Null(foe.GetComponent<PetrifactionStatus>());
	}

	[Fact]
	public void ComboCountsBasicHitsAndLapsesAfterItsLimit()
	{
		BattleUnit hero, foe;
		var context = Duel(out hero, out foe);
		Hit(hero, foe);
		Assert.Equal(0, foe.unitContext.parameter.combo); // only a basic attack starts a combo
		hero.unitContext.parameter.attackType = AttackType.BasicA;
		Hit(hero, foe);
		Hit(hero, foe);
		Assert.Equal(2, foe.unitContext.parameter.combo);
		float lapse = Time.time + context.runtimeSetting.comboLimitTimeOnGround;
		Assert.True(EngineLoop.RunUntil(() => foe.unitContext.parameter.combo == 0, 1000));
		Assert.True(Time.time >= lapse);
	}

	// The battle page as its onOpen builds it for the server's battle data, with the lose handler and fever component it gives the battle's
	// type (the placeholder bundles hold no prefabs: the stage and units are built here); the battle starts. A tutorial battle's page is opened
	// by its own onOpen, which hands the battle to the tutorial of the step: its bundles hold the prefabs built here, its units' skills too.
	internal static BattleContext BattlePage(BattleDataModel model, out GameObject page, bool tutorial = false)
	{
		var startData = new BattleStartData();
		startData.SetFromOnlineData(model, false);
		var stage = new GameObject("stage prefab");
		stage.transform.parent = Prefabs.transform;
		var battleStage = stage.AddComponent<BattleStage>();
		battleStage.ground = new GameObject("ground");
		battleStage.ground.transform.parent = stage.transform;
		battleStage.playersPosition = Slots(stage, -1.5f, -2f, -2.5f, -3f, -3.5f);
		battleStage.enemiesPosition = Slots(stage, 1.5f, 2f, 2.5f);
		battleStage.panels = new BattleStage.StagePanel[0];
		battleStage.walls = Slots(stage, -10f, 1000f).Select((t, i) => { t.gameObject.AddComponent<StageWall>().type = (StageWall.WallType)i; return t.gameObject; }).ToArray();
		battleStage.offscreenPoints = new OffscreenPoint[0];
		battleStage.giantBossPosition = Slots(stage, 2.5f)[0];
		if (startData.giantBoss != null) startData.giantBoss.prefab = MakeGiantBoss();
		startData.stage = stage;
		foreach (var unit in startData.players.Where(u => u != null)) unit.prefab = MakeFighter(unit.parameter.name, 1f);
		foreach (var unit in startData.waves.SelectMany(w => w.enemies)) unit.prefab = MakeFighter(unit.parameter.name);
		foreach (var unit in startData.enemyLoop) unit.prefab = MakeFighter(unit.parameter.name);
		if (tutorial) {
			var holds = typeof(AssetBundle).GetField("main", BindingFlags.NonPublic | BindingFlags.Instance);
			holds.SetValue(AssetbundleListModel.GetAssetbundleModel(model.stageCategory, model.stageName).Assetbundle, stage);
			foreach (var u in model.partyUnit.Where(u => u.unitDataId > 0)) holds.SetValue(AssetbundleListModel.GetAssetbundleModel(u.category, u.name).Assetbundle, MakeFighter(u.name, 1f, true));
			foreach (var e in model.wave.SelectMany(w => w.enemy)) {
				GameObject f = MakeFighter(e.name, 0f, e.type == (int)EnemyType.Boss);
				if (e.type == (int)EnemyType.Boss) {
					// A boss enters with its appear clip; its skill reaches the whole party.
					f.AddComponent<AppearAI>();
					f.AddComponent<Entrance>();
					var box = f.GetComponent<PrefabMotion>().skillRange.GetComponent<BoxCollider2D>();
					box.size = new Vector2(10f, 1f); box.center = new Vector2(5f, 0f);
				}
				holds.SetValue(AssetbundleListModel.GetAssetbundleModel(e.category, e.name).Assetbundle, f);
			}
		}

		page = new GameObject("battle_page");
		var loader = page.AddComponent<BattleObjectLoader>();
		loader.playArea = TestGame.Child(page, "play area");
		loader.startEffect = TestGame.Child(page, "start effect");
		loader.loseEffect = TestGame.Child(page, "lose effect");
		loader.winEffect = TestGame.Child(page, "win effect");
		loader.winEffect.AddComponent<Animation>();
		var setting = new BattlePageSetting {
			AI = new AISetting(), dropItem = new DropItemSetting(), combo = new ComboSetting { comboBonuses = new ComboBonus[0] }, stage = new BattlePageSetting.StageSetting(),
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
		var camera = TestGame.Child(page, "camera").AddComponent<BattleCamera>();
		camera.gameObject.AddComponent<Camera>();
		var ui = TestGame.Child(page, "ui").AddComponent<BattleUI>();
		ui.uiCamera = ui.gameObject.AddComponent<Camera>();
		ui.gameObject.AddComponent<UICamera>();
		ui.gameObject.tag = "BattleUICamera";
		ui.PauseButton = TestGame.Child(page, "pause");
		ui.boxImage = new GameObject("box").AddComponent<UISprite>();
		ui.comboCounter = new GameObject("combo").AddComponent<UILabel>();
		ui.rewardItemCountLabel = new GameObject("reward").AddComponent<UILabel>();
		ui.feverModeCountLabel = TestGame.Child(page, "fever count").AddComponent<UILabel>();
		ui.spModeCountLabel = TestGame.Child(page, "distance").AddComponent<UILabel>();
		ui.thumbnails = new BattleThumbnail[0];
		camera.enabled = false;
		camera.stageFilterAnimation = TestGame.Child(page, "filter").AddComponent<Animation>();
		if (tutorial) {
			// The player's unit cards with their parts, the boss filter and warning, the pause button's collider, the win effect's clip, and the page's own onOpen.
			ui.thumbnails = Enumerable.Range(0, 4).Select(i => TestGame.Fill(new GameObject("thumbnail" + i).AddComponent<BattleThumbnail>())).ToArray();
			foreach (var t in ui.thumbnails) { t.transform.parent = ui.transform; t.gameObject.SetActive(false); t.gameObject.AddComponent<BoxCollider>(); t.touchEffect.AddComponent<InvisibleUIWidget>(); t.touchEffect.AddComponent<UISpriteAnimation>(); t.touchEffect.AddComponent<TweenAlpha>(); t.badStatusIcon.AddComponent<InvisibleUIWidget>(); t.badStatusIcon.AddComponent<TweenAlpha>(); t.skillCounterValues = new float[11]; t.hpNum.gameObject.AddComponent<TweenColor>(); t.DangerBar.gameObject.AddComponent<UISprite>(); t.DangerBar.gameObject.AddComponent<TweenAlpha>(); t.operationNavigate.AddComponent<OperationNavigate>(); }
			camera.bossAppearFilterAnimation = TestGame.Child(page, "boss filter").AddComponent<Animation>();
			ui.PauseButton.AddComponent<BoxCollider>();
			loader.winEffect.GetComponent<Animation>().clip = new AnimationClip { name = "win", length = 2f };
			loader.winEffect.AddComponent<PlaysItsClip>();
			loader.bossAppearUIEffect = TestGame.Child(page, "boss warning");
			var open = page.AddComponent<BattleMainPage>();
			open.mainCamera = camera; open.ui = ui; open.setting = setting; open.surfaceEffectArea = TestGame.Child(page, "surface");
			open.Open();
			camera.enabled = false;
			EngineLoop.RunFrame();
			return open.battleContext;
		}
		var context = new BattleContext { setting = setting, startData = startData, useServerValues = false, rootObject = page, mainCamera = camera, ui = ui, surfaceEffectCamera = TestGame.Child(page, "surface") };
		context.ApplyServerSetting();
		context.isBossBattle = startData.battleType == BattleType.DungeonBoss;
		context.runtimeSetting = new BattlePageRuntimeSetting();
		context.ResetRuntimeSetting();
		page.AddComponent<BattleResultRegister>().Init(context);
		page.AddComponent<BattleComboCounter>().Init(context);
		page.AddComponent<BattleArmorBreakEffect>().Init(context);
		page.AddComponent<BattleLogger>().Init(context);
		page.AddComponent<BattleTimeCounter>().Init(context);
		var main = page.AddComponent<BattleMainPage>();
		main.mainCamera = camera; main.ui = ui; main.setting = setting; main.surfaceEffectArea = context.surfaceEffectCamera; main.battleContext = context;
		bool sp = startData.battleType == BattleType.EventCoop || startData.battleType == BattleType.VersusRankingRound;
		GameObject at = page;
		context.OnWinBattle += () => at.SendMessage("OnWinBattle");
		context.OnLoseBattle += () => at.SendMessage(sp ? "OnLoseBattleOfCompetition" : "OnLoseBattle");
		if (sp) page.AddComponent<BattleFeverComponent>().Init(context);
		loader.LoadInitial(startData, context);
		ui.Init(context);
		EngineLoop.RunFrame();
		return context;
	}

	// Armoured enemies that no party fells or outlasts.
	static void Toughen(IEnumerable<EnemyModel> enemies)
	{
		foreach (EnemyModel e in enemies) { e.hp = e.superArmorPoint = 1000000; e.attack = 100000; }
	}

	[Fact]
	public void WaveWonByAiOnFrameLoop()
	{
		// Battle data from the server, as BattlePreTask hands it to the battle page.
		SelectQuest();
		TestGame.StartBattle();
		BattleDataModel model = TestGame.Model<BattleDataModel>();
		Assert.Equal(1, model.questStepId);

		GameObject page;
		var context = BattlePage(model, out page);
		bool won = false;
		context.OnWinBattle += () => won = true;
		Singleton<DataBase>.Instance.DeleteModel<BattleEffectModel>();
		Assert.Equal(context.startData.players.Count(u => u != null), context.players.Count);
		Assert.Equal(model.partyUnit.Count(u => u.unitDataId > 0), context.players.Count); // every party member takes a slot
		// Asked for a skill their prefabs hold no AI for, the fighters keep their mode and fight on; nothing the battle runs throws.
		Assert.True(EngineLoop.RunUntil(() => context.players.All(p => p.brain.mode == BattleUnitMode.Normal), 300));
		foreach (BattleUnitBase p in context.players) p.brain.SwitchMode(BattleUnitMode.Skill);
		EngineLoop.RunUntil(() => false, 30);
		Assert.All(context.players, p => Assert.True(p.brain.mode == BattleUnitMode.Normal && !p.brain.isSwitchingMode));
		// A black hole on both sides, left on its unit as an ultra skill leaves it, weighs the units down; the next wave's enemies join its
		// targets, and its finish gives the party back its mass and leaves the newcomers theirs.
		Dictionary<BattleUnitBase, float> mass = context.players.ToDictionary(p => p, p => p.rigidbody2D.mass);
		var blackHole = context.players.First().gameObject.AddComponent<GravityForceField>();
		blackHole.Init(context, 60f, FieldTargetType.Both, 2f);
		Assert.All(context.players, p => Assert.Equal(mass[p] * 2f, p.rigidbody2D.mass));
		Assert.Empty(TutorialTests.Thrown(() => Assert.True(EngineLoop.RunUntil(() => context.waveNumber == 2 && context.enemies.Count > 0, 20000))));
		foreach (BattleUnitBase e in context.enemies) mass[e] = e.rigidbody2D.mass;
		blackHole.Finish();
		Assert.All(context.all, u => Assert.Equal(mass[u], u.rigidbody2D.mass));
		Assert.Empty(TutorialTests.Thrown(() => Assert.True(EngineLoop.RunUntil(() => won, 20000))));
		Assert.Equal(context.startData.waveCount, context.waveNumber);
		Assert.Empty(context.enemies);
		Assert.True(context.endData.maxDamage > 0);
		// The page's win handler sends the result with its pretask, whose answer lands the exp won; the fighters, no enemy left to walk to, throw nothing.
		Assert.Empty(TutorialTests.Thrown(() => Assert.True(TestGame.Run(() => TestGame.Model<BattleEffectModel>() != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()))));
		Assert.True(TestGame.Model<BattleEffectModel>().playerGainExp > 0);
		Object.Destroy(page);
	}

	[Fact]
	public void EnemiesWithADieAnimationLeaveTheFieldOnceItPlaysOut()
	{
		SelectQuest();
		GameObject page;
		var context = BattlePage(TestGame.StartBattle(), out page);
		// Felled, the wave's enemies whose settings use the die animation play it out and leave the field.
		BattleUnit[] enemies = context.enemies.OfType<BattleUnit>().ToArray();
		foreach (BattleUnit e in enemies) e.animationSetting.useDieAnimation = true;
		Assert.True(EngineLoop.RunUntil(() => enemies.All(e => !e.gameObject.activeSelf), 3000));
		Object.Destroy(page);
	}

	// What a boss prefab's animator controller does with its entrance: the appear clip plays once, then the state goes on to idle.
	class Entrance : MonoBehaviour
	{
		bool entered;

		void LateUpdate()
		{
			var animator = GetComponent<Animator>();
			AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
			if (info.nameHash != Animator.StringToHash("Base Layer.appear") || !entered && info.normalizedTime < 1f) return;
			entered = true;
			animator.Play("idle");
		}
	}

	[Fact]
	public void StoryQuestsLastStepEndsOnItsBossAfterTheWarningToItsMusicAndIsWon()
	{
		// The last step of the event story (quest 6, which no battle page plays but this): its last wave is led by a boss, whose music the pretask loads.
		BattleSelectedModel selected = SelectQuest();
		selected.questId = 6; selected.questStepId = 2;
		BattleDataModel model = TestGame.StartBattle();
		Assert.Equal(EnemyType.Boss, (EnemyType)model.wave.Last().enemy[0].type);
		var read = new BattleStartData();
		read.SetFromOnlineData(model, true);
		Assert.NotNull(read.bossBgm);

		// The page's warning and music player (its onOpen reads the music from the bundle); the boss's prefab plays its entrance.
		GameObject page;
		var context = BattlePage(model, out page);
		var loader = page.GetComponent<BattleObjectLoader>();
		loader.bossAppearUIEffect = TestGame.Child(page, "boss warning");
		loader.bgmLoader = page.AddComponent<AudioBGMLoader>();
		context.startData.bossBgm = read.bossBgm;
		context.startData.waves.Last().enemies[0].prefab.AddComponent<AppearAI>();
		context.startData.waves.Last().enemies[0].prefab.AddComponent<Entrance>();
		bool warned = false, won = false;
		context.OnStartBossAppearUIEffect += () => warned = context.waveNumber == 1;
		context.OnWinBattle += () => won = true;
		Singleton<DataBase>.Instance.DeleteModel<BattleEffectModel>();
		Assert.True(EngineLoop.RunUntil(() => context.enemies.Any(e => e.unitContext.initialParameter.type == EnemyType.Boss), 20000));
		BattleUnitBase boss = context.enemies.Single(e => e.unitContext.initialParameter.type == EnemyType.Boss);
		Assert.True(warned);
		Assert.Same(read.bossBgm, loader.bgmLoader.clip);
		// Its entrance over, the wave starts and the boss fights until it falls.
		Assert.NotEqual(BattleUnitMode.Normal, boss.brain.mode);
		Assert.True(EngineLoop.RunUntil(() => boss.brain.mode == BattleUnitMode.Normal, 300));
		Assert.True(EngineLoop.RunUntil(() => won, 20000));
		Assert.Equal(2, context.waveNumber);
		Assert.True(TestGame.Run(() => TestGame.Model<BattleEffectModel>() != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		Assert.True(TestGame.Model<BattleEffectModel>().playerGainExp > 0);
		Object.Destroy(page);
	}

	[Fact]
	public void FreeQuestsLastStepIsAGiantBossBattleRunToItsEnd()
	{
		// The last step of the free quest (quest 4): no waves but a giant boss of three parts, whose prefab the pretask loads.
		BattleSelectedModel selected = SelectQuest();
		selected.questId = 4; selected.questStepId = 2;
		BattleDataModel model = TestGame.StartBattle();
		Assert.Equal(BattleType.Boss, (BattleType)model.battleType);
		Assert.Empty(model.wave);
		var read = new BattleStartData();
		read.SetFromOnlineData(model, true);
		Assert.NotNull(read.giantBoss.prefab);
		Assert.All(read.giantBoss.parameter, p => Assert.True(p.hp > 0 && p.dropItems.Length > 0));

		// The boss's entrance holds the battle; then it strikes the party until its parts fall, and it leaves: the battle is won.
		GameObject page;
		var context = BattlePage(model, out page);
		BattleBoss boss = context.giantBoss;
		Assert.Equal(3, context.enemies.Count);
		bool won = false;
		context.OnWinBattle += () => won = true;
		Singleton<DataBase>.Instance.DeleteModel<BattleEffectModel>();
		Assert.NotEqual(BattleUnitMode.Normal, boss.brain.mode);
		Assert.True(EngineLoop.RunUntil(() => boss.brain.mode == BattleUnitMode.Normal, 300));
		Assert.True(EngineLoop.RunUntil(() => won, 20000));
		Assert.Empty(boss.bossContext.aliveParts);
		// Each part's fall asked the animator for that part's die clip.
		Assert.Superset(new HashSet<int> { (int)BossAnimatorState.LeftDie, (int)BossAnimatorState.CenterDie, (int)BossAnimatorState.RightDie }, boss.GetComponent<BossMotion>().seen);
		Assert.False(boss.gameObject.activeSelf);
		Assert.Contains(context.players, p => p.unitContext.parameter.hp < p.unitContext.initialParameter.hp);
		// The page's win handler sends the result: the boss's exp and its drop are won.
		Assert.True(TestGame.Run(() => TestGame.Model<BattleEffectModel>() != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		Assert.True(TestGame.Model<BattleEffectModel>().playerGainExp > 0);
		Assert.Equal(model.giantBoss.dropItem.Select(d => d.dropItemMstId), TestGame.Model<BattleEffectModel>().obtainedItems.Select(d => d.dropItemMstId));
		Object.Destroy(page);
	}

	[Fact]
	public void PauseButtonStopsTheBattleAndItsPageResumesIt()
	{
		SelectQuest();
		GameObject page;
		var context = BattlePage(TestGame.StartBattle(), out page);
		// The pause page as its prefab holds it, loaded once and hidden: the page loader shows it again when asked for it.
		var prefab = new GameObject("battle_scene_pages/battle_pause_page");
		prefab.transform.parent = Prefabs.transform;
		TestGame.Fill(prefab.AddComponent<BattlePausePageController>());
		Singleton<PageLoader>.Instance.AddLoad(prefab);
		GameObject shown = Singleton<PageLoader>.Instance.GetPage(prefab.name).gameObject;
		shown.SetActive(false);
		try {
			EngineLoop.RunUntil(() => false, 30);
			Vector3 at = context.players.First().transform.position;
			float time = Time.time;
			context.ui.PauseButton.SendMessage("OnClick");
			Assert.True(TestGame.Run(() => shown.activeSelf && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
			EngineLoop.RunUntil(() => false, 30);
			Assert.Equal(time, Time.time);
			Assert.Equal(at, context.players.First().transform.position);

			shown.GetComponent<BattlePausePageController>().BackButton.SendMessage("OnClick");
			Assert.False(shown.activeSelf);
			EngineLoop.RunUntil(() => false, 30);
			Assert.True(Time.time > time);
		} finally {
			Singleton<TimeManager>.Instance.Resume();
			Object.Destroy(page);
		}
	}

	// The battle page kept by the page loader under its name, as the battle's switch leaves it: a later switch to it resumes it.
	static void Loaded(GameObject page)
	{
		PageRoot root = page.GetComponent<BattleMainPage>();
		var pages = (Dictionary<string, PageRoot>)typeof(PageLoader).GetField("pages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Singleton<PageLoader>.Instance);
		pages["battle_page"] = root;
		typeof(PageRoot).GetField("opened", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(root, true);
	}

	// The title resumes a tutorial battle's step in the battle scene with its pretask; the battle page's own onOpen hands the battle to the
	// step's tutorial.
	static BattleContext TutorialBattle(TutorialDebugMode.TutorialStep step, out GameObject page)
	{
		Singleton<DataBase>.Instance.DeleteModel<BattleDataModel>();
		Singleton<DataBase>.Instance.DeleteModel<BattleEffectModel>();
		TutorialManager.inTutorial = true;
		TutorialDebugMode debug = Object.FindObjectOfType<TutorialDebugMode>();
		debug.StartFrom = step;
		debug.StartTutorial();
		Assert.True(TestGame.Run(() => GameObject.Find("battle_scene") != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching() && TestGame.Model<BattleDataModel>() != null));
		return BattlePage(TestGame.Model<BattleDataModel>(), out page, true);
	}

	// The tutorial ended, as after its last step, and the home page opened again.
	static void LeaveTutorial()
	{
		var pages = Singleton<PageSwitchManager>.Instance;
		Singleton<TimeManager>.Instance.Resume();
		TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.LastStepEnd);
		pages.SwitchScene("main_scene", "home_page", PageSwitchManager.Effect.Loading, new HomePagePretask(true));
		Assert.True(TestGame.Run(() => GameObject.Find("main_scene") != null && !pages.IsPageSwitching()));
	}

	[Fact]
	public void FirstTutorialBattleIsGuidedStepByStepToItsWinWhichSavesItsEndAndOpensItsConversation()
	{
		TestGame.Start();
		var pages = Singleton<PageSwitchManager>.Instance;
		GameObject page = null;
		TutorialBattleBasicPageController guide = null;
		try {
			var context = TutorialBattle(TutorialDebugMode.TutorialStep.Step3, out page);
			Assert.NotNull(page.GetComponent<BattleBasicTutorial>());
			// The wave starts with everyone held and opens the guide's page over the battle.
			Assert.True(EngineLoop.RunUntil(() => !context.keepInactiveOnStartWave && !pages.IsPageSwitching(), 1000));
			Assert.All(context.players.Concat(context.enemies), u => Assert.Equal(BattleUnitMode.Inactive, u.brain.mode));
			guide = TestGame.Prefab<TutorialBattleBasicPageController>(p => p.Steps = Enumerable.Range(0, 14).Select(i => TestGame.Child(p.gameObject, "Step" + i)).ToArray());

			// The player taps the panels that take taps once they have stopped the battle, the one card the guide lets through, and swipes up
			// the card it asks to.
			Singleton<DataBase>.Instance.DeleteModel<SerifListModel>();
			var steps = new List<int>();
			bool won = false;
			context.OnWinBattle += () => won = true;
			Assert.True(EngineLoop.RunUntil(() => {
				if (steps.LastOrDefault() != TutorialManager.ppt_id) steps.Add(TutorialManager.ppt_id);
				BattleThumbnail card = context.ui.thumbnails.FirstOrDefault(t => t.collider.enabled && (t.OnClickHandler != null || t.OnSwipeUpHander != null));
				if (card != null && card.OnClickHandler != null) card.SendMessage("OnClick");
				else if (card != null) card.SendMessage("OnSwipe", new List<SwipeTrigger.SwipeType> { SwipeTrigger.SwipeType.UP });
				else if (guide.uiCamera.GetComponent<UICamera>().eventReceiverMask != 1 << Config.LAYER_NONE && Time.timeScale == 0f) guide.TouchButton.SendMessage("OnClick");
				return won;
			}, 30000));
			// The guide went through each of its steps to its end, then the win set the battle's end step (47).
			Assert.Equal(new[] { 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 41, 42, 43, 45, -1, 47 }, steps);
			// The enemy felled by the ultra skill has left the field; the win saves the battle's end and opens its conversation.
			Assert.Empty(context.enemies);
			Assert.True(TestGame.Run(() => GameObject.Find("main_scene") != null && !pages.IsPageSwitching() && TestGame.Model<SerifListModel>()?.GetSerifId() == 1));
			Assert.Equal(4, TestGame.Server.User.tutorialStep);
		} finally {
			if (page != null) Object.Destroy(page);
			if (guide != null) Object.Destroy(guide.gameObject);
			LeaveTutorial();
		}
		Assert.False(TutorialManager.inTutorial);
	}

	[Fact]
	public void SecondAndThirdTutorialBattlesAreFoughtToTheirWinsWhichSaveTheirEndsAndOpenTheArea()
	{
		TestGame.Start();
		var pages = Singleton<PageSwitchManager>.Instance;
		GameObject page = null;
		// The step's tutorial battle, whose party fights its enemy down.
		System.Func<TutorialDebugMode.TutorialStep, BattleContext> fight = step => {
			BattleContext context = TutorialBattle(step, out page);
			bool won = false;
			context.OnWinBattle += () => won = true;
			Assert.True(EngineLoop.RunUntil(() => won, 5000));
			return context;
		};
		try {
			// The second's win saves its end and opens the area.
			fight(TutorialDebugMode.TutorialStep.Step6);
			Assert.NotNull(page.GetComponent<BattleSlimeTutorial>());
			Assert.True(TestGame.Run(() => GameObject.Find("main_scene") != null && !pages.IsPageSwitching()));
			Assert.Equal("area_page", FooterMenuRuntimeModel.Get().PageName);
			Assert.Equal(7, TestGame.Server.User.tutorialStep);
			Object.Destroy(page);

			// The third is a new player's first quest battle (no quest chosen before, so none cleared): its win is sent, and the result
			// page, tapped through, saves its end and opens the area.
			BattleSelectedModel.Get().battleType = BattleType.Normal;
			BattleSelectedModel.Get().questStepStatus = 0;
			fight(TutorialDebugMode.TutorialStep.Step9);
			Assert.NotNull(page.GetComponent<BattleGoblinTutorial>());
			Assert.True(TestGame.Run(() => TestGame.Model<BattleEffectModel>() != null && !pages.IsPageSwitching()));
			TestGame.ResultPage();
			Assert.Equal("area_page", FooterMenuRuntimeModel.Get().PageName);
			Assert.Equal(10, TestGame.Server.User.tutorialStep);
		} finally {
			if (page != null) Object.Destroy(page);
			LeaveTutorial();
		}
		Assert.False(TutorialManager.inTutorial);
	}

	[Fact]
	public void FourthTutorialBattleRunsItsBossScriptThroughItsConversationsToItsWinWhichSavesItsEndAndOpensTheArea()
	{
		TestGame.Start();
		var pages = Singleton<PageSwitchManager>.Instance;
		GameObject page = null;
		ConversationPageController talk = null;
		Dictionary<string, PageRoot> loaded = null;
		try {
			BattleSelectedModel.Get().battleType = BattleType.Normal;
			BattleSelectedModel.Get().questStepStatus = 0;
			var context = TutorialBattle(TutorialDebugMode.TutorialStep.Step12, out page);
			Assert.NotNull(page.GetComponent<BattleBossTutorial>());
			// The page is the loader's battle_page, which the conversation switches back to (resuming the boss's script).
			var loader = Singleton<PageLoader>.Instance;
			loaded = (Dictionary<string, PageRoot>)typeof(PageLoader).GetField("pages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(loader);
			loaded["battle_page"] = page.GetComponent<BattleMainPage>();
			FieldInfo current = typeof(PageLoader).GetField("currentPage", BindingFlags.NonPublic | BindingFlags.Instance);

			// The boss's wave opens the conversation (its page prefab holds the controller two levels down), tapped a line at a time until it
			// goes back to the battle; the barrier's card is tapped when the guide lets it through. The party then fells the boss.
			var orders = new List<int>();
			bool won = false;
			context.OnWinBattle += () => won = true;
			Assert.True(EngineLoop.RunUntil(() => {
				string shown = (string)current.GetValue(loader);
				if (talk == null && shown == "conversation_page" && !pages.IsPageSwitching()) {
					Singleton<DataBase>.Instance.DeleteModel<StoryMstModel>();
					talk = TestGame.Prefab<ConversationPageController>(p => { p.Icon.AddComponent<TweenScale>(); p.blackFadeEffect.AddComponent<TweenAlpha>(); });
					talk.transform.parent = TestGame.Child(new GameObject("conversation_page"), "panel").transform;
				} else if (talk != null && shown == "battle_page") {
					Object.Destroy(talk.transform.root.gameObject);
					talk = null;
				} else if (talk != null && talk.gameObject.activeInHierarchy && talk.NGUICamera.eventReceiverMask != 1 << Config.LAYER_NONE) {
					if (!orders.Contains(talk.currentOrder)) orders.Add(talk.currentOrder);
					talk.OnFrameButtonClicked();
				}
				BattleThumbnail card = context.ui.thumbnails.FirstOrDefault(t => t.collider.enabled && t.OnClickHandler != null);
				if (card != null && shown == "tutorial_overlay_page") card.SendMessage("OnClick");
				return won;
			}, 5000));
			Assert.Equal(Enumerable.Range(148, 8), orders);
			Assert.Empty(context.enemies);
			// The win is sent; the result page, tapped through, saves the battle's end and opens the area.
			Assert.True(TestGame.Run(() => TestGame.Model<BattleEffectModel>() != null && !pages.IsPageSwitching()));
			TestGame.ResultPage();
			Assert.Equal("area_page", FooterMenuRuntimeModel.Get().PageName);
			Assert.Equal(13, TestGame.Server.User.tutorialStep);
		} finally {
			if (page != null) Object.Destroy(page);
			if (talk != null) Object.Destroy(talk.transform.root.gameObject);
			if (loaded != null) loaded.Remove("battle_page");
			LeaveTutorial();
		}
		Assert.False(TutorialManager.inTutorial);
	}

	[Fact]
	public void PartyFelledBeforeAnyEnemyFallsReachesContinueAndComesBackWithTheServedRecovery()
	{
		SelectQuest();
		BattleDataModel model = TestGame.StartBattle();
		Toughen(model.wave.SelectMany(w => w.enemy));
		GameObject page;
		var context = BattlePage(model, out page);
		Loaded(page);
		int enemies = context.enemies.Count, party = context.startData.players.Count(u => u != null);
		UserDataModel user = TestGame.Server.User;
		int coin = user.coin;
		string name = "battle_scene_pages/battle_result_continue_page";
		Singleton<DataBase>.Instance.DeleteModel<BattleResultShowModel>();
		try {
			Assert.True(EngineLoop.RunUntil(() => context.players.Count == 0, 20000));
			Assert.Equal(enemies, context.enemies.Count);

			// The lose handler shows the enemy that felled the party and opens the continue page, whose pretask fetches the offer.
			Assert.True(TestGame.Run(() => TestGame.Model<BattleResultShowModel>() != null && TestGame.Model<BattleContinueModel>() != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
			Assert.Contains(TestGame.Model<BattleResultShowModel>().lastAttackEnemyName, model.wave[0].enemy.Select(e => e.enemyname));
			BattleContinueModel offer = TestGame.Model<BattleContinueModel>();
			Assert.Equal(user.coin, offer.holdSummonStone);
			Assert.NotEmpty(offer.productList);

			// The continue page as its prefab holds it, loaded as that switch asks: it shows the offer.
			var prefab = new GameObject(name);
			prefab.transform.parent = Prefabs.transform;
			TestGame.Fill(prefab.AddComponent<BattleResultContinuePageController>());
			Singleton<PageLoader>.Instance.AddLoad(prefab);
			var shown = Singleton<PageLoader>.Instance.GetPage(name).GetComponent<BattleResultContinuePageController>();
			Assert.Equal(offer.message, shown.MessageLabel.text);

			// Without a summon stone its Continue is refused and says so; the party stays felled.
			user.coin = 0;
			TestGame.Click(shown.ContinueButton);
			Assert.True(TestGame.Run(() => shown.MessageLabel.text != offer.message && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
			Assert.Equal("Not enough summon stones.", shown.MessageLabel.text);
			Assert.True(shown.gameObject.activeSelf);
			Assert.Empty(context.players);

			// With one, Continue spends it and returns to the battle page, which revives the party with the served recovery.
			user.coin = 1;
			TestGame.Click(shown.ContinueButton);
			Assert.True(TestGame.Run(() => context.players.Count == party));
			Assert.All(context.players, p => Assert.Equal(p.unitContext.initialParameter.hp * offer.recoveryVolume / 100, p.unitContext.parameter.hp));
			Assert.True(offer.recoveryVolume > 0);
			Assert.Equal(0, user.coin);
			Assert.False(shown.gameObject.activeSelf);

			// Felled again, the page shows once more; Give up sends the lost result, telling of the stone spent, with the result page's pretask.
			Singleton<DataBase>.Instance.DeleteModel<BattleEffectModel>();
			Assert.True(EngineLoop.RunUntil(() => context.players.Count == 0, 20000));
			Assert.True(TestGame.Run(() => shown.gameObject.activeSelf));
			TestGame.Click(shown.GiveUpButton);
			Assert.True(TestGame.Run(() => TestGame.Model<BattleEffectModel>() != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
			Assert.False(TestGame.Model<BattleResultModel>().win);
			Assert.True(TestGame.Model<BattleResultModel>().useSummonstoneContinued);
			Assert.Equal(0, TestGame.Model<BattleEffectModel>().score);
			Assert.False(shown.gameObject.activeSelf);
		} finally {
			user.coin = coin;
			Singleton<PageLoader>.Instance.DestroyPage(name);
			Singleton<PageLoader>.Instance.DestroyPage("battle_page");
		}
	}

	[Fact]
	public void CompetitionRunMeetsEnemiesAndItsDistanceCountsForTheQuest()
	{
		// The competition quest chosen on the event pages, its battle started from the party page.
		TestGame.Start();
		BattleSelectedModel selected = BattleSelectedModel.Get();
		selected.battleType = BattleType.COMPETITION;
		selected.questId = 1;
		selected.partyDataId = 1;
		selected.IsPendingBattle = false;
		selected.UseBoostItemList = string.Empty;
		BattleDataModel model = TestGame.StartBattle();
		Assert.Equal((int)BattleType.Competition, model.battleType);
		Toughen(model.enemyAppearDistance.SelectMany(d => d.appearEnemy));
		GameObject page;
		var context = BattlePage(model, out page);

		// The party runs on, meets the enemies as the distance brings them and runs until they fell it.
		Assert.True(EngineLoop.RunUntil(() => context.enemies.Count > 0, 3000));
		Assert.True(context.endData.competitionDistance >= model.enemyAppearDistance[0].appearEnemy.Min(e => e.appearDistance));
		Singleton<DataBase>.Instance.DeleteModel<BattleResultModel>();
		Assert.True(EngineLoop.RunUntil(() => context.players.Count == 0, 20000));
		Assert.True(TestGame.Run(() => TestGame.Model<BattleResultModel>() != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		BattleResultModel result = TestGame.Model<BattleResultModel>();
		Assert.Equal(context.endData.competitionDistance, result.competitionDistance);
		Object.Destroy(page);

		// Not continued, the kept result goes to the result page, which returns to the competition's page: the run adds to its distance.
		int before = TestGame.Call<CompetitionQuestListRes>(done => MsgPackDataAPI.CreateConnection("/competition/get_competition_quest", done)).competitionQuestList[0].userDistance;
		TestGame.ShowResult(result);
		Assert.Equal(result.competitionDistance, TestGame.Model<BattleEffectModel>().distance);
		Singleton<DataBase>.Instance.DeleteModel<CompetitionQuestDataModel[]>();
		TestGame.ResultPage();
		Assert.Equal(before + result.competitionDistance, TestGame.Model<CompetitionQuestDataModel[]>()[0].userDistance);
	}

	[Fact]
	public void RetireSendsLostResult()
	{
		SelectQuest();
		Assert.NotNull(TestGame.StartBattle());

		// The retire page asks twice, then its home button sends the lost result and goes home.
		var go = new GameObject("battle_retire_page");
		go.SetActive(false);
		var retire = go.AddComponent<BattleRetirePageController>();
		retire.OKButton = TestGame.Child(go, "ok"); retire.CancelButton = TestGame.Child(go, "cancel"); retire.HomeButton = TestGame.Child(go, "home");
		retire.RetireTextLabel = TestGame.Child(go, "text").AddComponent<UILabel>();
		retire.PopUpPanel = TestGame.Child(go, "popup");
		retire.PopUpPanel.AddComponent<TweenScale>();
		go.SetActive(true);
		retire.OnOKButtonClicked();
		retire.OnOKButtonClicked();
		Assert.Equal(BattleRetirePageController.RetireState.STATE_COMMIT, retire.state);
		Assert.True(retire.HomeButton.activeSelf);
		retire.OnHomeButtonClicked();
		Assert.True(TestGame.Run(() => TestGame.Model<BattleEffectModel>() != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		BattleEffectModel effect = TestGame.Model<BattleEffectModel>();
		Assert.Equal(0, effect.score);
		Assert.Equal(0, effect.playerGainExp);
		Object.Destroy(go);
	}

	// The title page as its prefab holds it: the opening, the pending battle popup's texts and its two buttons.
	static LoginPageController TitlePage() => TestGame.Prefab<LoginPageController>(p => {
		p.OpeningCI.AddComponent<Animation>();
		p.PendingBattleNoticeTitle = "Resume?";
		p.PendingBattleNoticeText = "Until {0}, {1} left.";
		p.PendingBattleConfirmTitle = "Drop?";
	});

	static void Title()
	{
		Singleton<DataBase>.Instance.DeleteModel<PendingBattleModel>();
		Singleton<DataBase>.Instance.DeleteModel<BattleIdsInfoModel>();
		TestGame.Switch("login_page", new LoginPagePretask());
	}

	[Fact]
	public void UnfinishedBattleIsPendingAtTitleResumesAndCanBeDropped()
	{
		// A battle started and left without a result.
		SelectQuest();
		long id = TestGame.StartBattle().battleId;

		// The title's pending battle check (of a fresh start: nothing kept) finds it and fetches its ids.
		Title();
		PendingBattleModel pending = TestGame.Model<PendingBattleModel>();
		Assert.Equal(id, pending.battleId);
		Assert.True(TestGame.Run(() => TestGame.Model<BattleIdsInfoModel>() != null));
		Assert.Equal(id, TestGame.Model<BattleIdsInfoModel>().battleId);
		Assert.Equal(1, TestGame.Model<BattleIdsInfoModel>().questStep);

		// The login button asks; Yes resumes the same battle and its quest selection in the battle scene.
		LoginPageController title = TitlePage();
		TestGame.Click(title.LoginButton);
		Assert.True(title.PendingBattlePopupWindow.activeSelf);
		Assert.Equal("Resume?", title.PendingBattleTitleLabel.text);
		BattleSelectedModel.Get().questStepId = 0;
		Singleton<DataBase>.Instance.DeleteModel<StartPendingBattleModel>();
		TestGame.Click(title.PendingBattlePopupYesButton);
		Assert.True(TestGame.Run(() => GameObject.Find("battle_scene") != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		Assert.Equal(id, TestGame.Model<BattleDataModel>().battleId);
		Assert.Equal(1, BattleSelectedModel.Get().questStepId);
		Assert.False(BattleSelectedModel.Get().IsPendingBattle);
		PageSwitchUtility.ReturnFromBattleScene();
		Assert.True(TestGame.Run(() => GameObject.Find("main_scene") != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));

		// Still pending at the title: No, then Yes on the question that follows, drops it and the game goes on to the home page.
		Title();
		title = TitlePage();
		TestGame.Click(title.LoginButton);
		TestGame.Click(title.PendingBattlePopupNoButton);
		Assert.Equal("Drop?", title.PendingBattleTitleLabel.text);
		TestGame.Run(() => false, 0.1); // the buttons take their new handlers a frame later
		TestGame.Click(title.PendingBattlePopupYesButton);
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "home_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		Object.Destroy(title.gameObject);
		Title();
		Assert.Equal(0, TestGame.Model<PendingBattleModel>().pendingBattleId);
	}

	[Fact]
	public void FeverLastsItsDurationOnceCountingStarts()
	{
		// The fever component as the battle page adds it, with the listeners its loader attaches.
		BattleUnit hero, foe;
		var context = Duel(out hero, out foe);
		context.startData.setting.ftModeDuration = 2;
		context.ui = new GameObject("ui").AddComponent<BattleUI>();
		context.ui.feverModeCountLabel = new GameObject("fever count").AddComponent<UILabel>();
		var fever = new GameObject("fever").AddComponent<BattleFeverComponent>();
		fever.Init(context);
		bool finished = false;
		fever.OnFeverEffectStart += () => { };
		fever.OnFeverEffectFinish += () => finished = true;

		fever.NoticeFever();
		Assert.True(context.isFeverTime);
		Assert.Equal(1, context.endData.totalFeverCnt);
		// Frozen while its start effect plays; then it counts down the duration and ends.
		float start = Time.time;
		EngineLoop.RunUntil(() => Time.time > start + 3f, 1000);
		Assert.True(context.isFeverTime);
		fever.timeCountStart = true;
		EngineLoop.RunFrame();
		Assert.Equal("2", context.ui.feverModeCountLabel.text);
		int steps = 1; // the frame loop runs one fixed step a frame
		while (!finished && steps < 1000) { EngineLoop.RunFrame(); steps++; }
		Assert.False(context.isFeverTime);
		Assert.InRange(steps * Time.fixedDeltaTime, 2f, 2.05f);
		Object.Destroy(fever.gameObject);
		Object.Destroy(context.ui.gameObject);
	}
}
