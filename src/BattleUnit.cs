/*
 * Runs one unit in a battle, the player's character or an enemy, as a physics body whose behaviour
 * is driven by an attached BattleUnitBrain. The public Init overloads first run the base setup,
 * which builds unitContext and can call ApplyServerValues to copy server values into the AI
 * components. They then attach the brain, set the collider material, and add the parts that only
 * players or armored enemies get. Trigger events from BattleUnitBase arrive here and are passed to
 * the brain's current AI or turned into mode switches. The context-menu methods are editor helpers
 * that build the unit's child objects.
 */
using UnityEngine;

/// <summary>
/// バトル中のユーザ、敵の情報
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]
public class BattleUnit : BattleUnitBase
{
    /// <summary>
    /// Seconds between OnDisable and destroying the GameObject.
    /// </summary>
    private const float destroyDelayTime = .1f;

    /// <summary>
    /// Its fields are overwritten by ApplyServerValuesForPlayer or ApplyServerValuesForEnemy when
    /// the battle uses server values; CanInvokeUltraSkill reads ultraSkillUsePower from it.
    /// </summary>
    public UnitAISetting aiSetting;
    public SpriteRenderer spriteRenderer;
    public BattleUnitUIParameter uiParameter;
    public UnitAnimationSetting animationSetting;
    public GameObject[] bodyEffects;

    /// <summary>
    /// Added and set up in the private Init; every damage, heal, item and mode request goes through
    /// it.
    /// </summary>
    private BattleUnitBrain _brain;
    /// <summary>
    /// Set only for player units, so it stays null for enemies and StopSkillCounter and
    /// ResumeSkillCounter then do nothing.
    /// </summary>
    private SkillCounter _skillCounter;
    /// <summary>
    /// Captured in OnStart, so UnsetSpriteMaterial sets null if it is called before Start has run.
    /// </summary>
    private Material _originalSpriteMaterial;

    /// <summary>
    /// AIの現在のステータス
    /// </summary>
    public override BattleUnitBrainBase brain { get { return _brain; } }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="type">ユニットの種類</param>
    /// <param name="initialParameter">ユニットの初期パラメータ</param>
    /// <param name="context">バトルフィールド全体の情報</param>
    public void Init(UnitType type, BattleUnitParameter initialParameter, BattleContext context,BattleUnitMode mode,bool isVisible = true)
    {
        // The base Init must come first: it sets battleContext and unitContext, which the private
        // Init reads for the collider material, the skill list and the armor points.
        Init(type, initialParameter, context);
        Init(type, mode, isVisible);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="type">ユニットの種類</param>
    /// <param name="initialParameter">ユニットの初期パラメータ</param>
    /// <param name="parameter">ユニットの実行時パラメータ</param>
    /// <param name="context">バトルフィールド全体の情報</param>
    public void Init(UnitType type, BattleUnitParameter initialParameter, BattleUnitRuntimeParameter parameter,BattleContext context, BattleUnitMode mode,bool isVisible = true)
    {
        // Same order as the other overload, but it keeps the caller's runtime parameter instead of
        // building a new one from initialParameter.
        Init(type, initialParameter, parameter, context);
        Init(type, mode, isVisible);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="type">ユニットの種類</param>
    private void Init(UnitType type,BattleUnitMode mode,bool isVisible)
    {
        // AIアタッチ
        _brain = gameObject.AddComponent<BattleUnitBrain>();
        // With isVisible false the brain disables itself and stops the animation, so the unit
        // stays still until the brain's StartAnime is called.
        _brain.Init(battleContext, mode,isVisible);

        // Turning the collider off and on takes it out of the 2D physics world and puts it back,
        // so the physics engine uses the material just assigned.
        collider2D.sharedMaterial = battleContext.setting.AI.normalUnitMaterial;
        collider2D.enabled = false;
        collider2D.enabled = true;

        // Appear系の場合は表示さない
        if (!isVisible)
        {
            // The hide is queued through Invoke instead of called here, so it runs on a later
            // update, not inside Init.
            Invoke("Hide", 0);
        }

        // プレイヤーキャラクの場合
        if (type == UnitType.PLAYER)
        {
            // Only player units count skills; the counter is added even when the skill list is
            // empty.
            _skillCounter = gameObject.AddComponent<SkillCounter>();
            _skillCounter.Init(this);

            // スキルがいなければ何もしない
            if (ArrayUtility.IsNullOrEmpty(unitContext.initialParameter.skills)) return;

            // スキルの配備
            battleContext.skillGenerator.AddSkills(unitContext.initialParameter.skills, this);
            // Players return here, so they never get an ArmorBreakHandler, whatever their
            // superArmorPoint.
            return;
        }

        // アーマーブレイクのアタッチ
        if (unitContext.initialParameter.superArmorPoint <= 0) return;

        // Added only for non-player units whose superArmorPoint is above zero; zero or negative
        // means no armor break.
        gameObject.AddComponent<ArmorBreakHandler>().Init(this);
    }

    /// <summary>
    /// サーバーで取得した値で初期設定値を上書きする
    /// </summary>
    protected override void ApplyServerValues()
    {
		// Chosen by the runtime parameter's type; every type other than PLAYER gets the enemy
		// values.
		if (unitContext.parameter.type == UnitType.PLAYER) {
			ApplyServerValuesForPlayer();
		} else {
			ApplyServerValuesForEnemy();
		}
    }

    /// <summary>
    /// サーバーで取得した値でプレイヤーキャラクの初期設定値を上書きする
    /// </summary>
    private void ApplyServerValuesForPlayer()
    {
		BattleUnitParameter initialParameter = unitContext.initialParameter;

		// スキル回復時間
        aiSetting.skillRecoveryTimeMin = initialParameter.skillRecoveryTimeMin;
        aiSetting.skillRecoveryTimeMax = initialParameter.skillRecoveryTimeMax;

		// 通常攻撃: スーパーアーマー発動確率（敵キャラクタの攻撃）
        var normalAI = GetComponent<NormalAI>();
		normalAI.playerNormalSuperArmorRate = initialParameter.playerNormalSuperArmorRate;

		// 敵スキル攻撃: スーパーアーマー発動確率
		var loopLength = Mathf.Max (1, normalAI.attackMotionWeight.Length);
        // One copy of the single server rate per attack motion, with at least one entry. For
        // example, 3 attack motion weights give an array of 3 equal rates, and an empty weight
        // array gives an array of length 1.
        var playerAttacksSuperArmorRate = new float[loopLength];
        for (var i = 0; i < loopLength; i++) {
            playerAttacksSuperArmorRate [i] = initialParameter.playerAttacksSuperArmorRate;
        }
        normalAI.playerAttacksSuperArmorRate = playerAttacksSuperArmorRate;

		// 通常スキル攻撃: スーパーアーマー発動確率（敵キャラクタの攻撃）
        var skillAI = GetComponent<SkillAI>();
        // A unit may have no SkillAI; its skill rates are then left unset.
        if (skillAI != null) {
			skillAI.playerSuperArmorRate = initialParameter.playerSkillSuperArmorRate;
			skillAI.criticalProbability  = initialParameter.skillCriticalProbability;
        }
    }

    /// <summary>
    /// サーバーで取得した値で敵キャラクタの初期設定値を上書きする
    /// </summary>
    private void ApplyServerValuesForEnemy()
    {
		BattleUnitParameter initialParameter = unitContext.initialParameter;

		// スーパーアーマー加算時間
        aiSetting.enemySuperArmorAccessionStartTime  = initialParameter.enemySuperArmorAccessionStartTime;
        aiSetting.enemySuperArmorAccessionValuePerSecond = initialParameter.enemySuperArmorAccessionValuePerSecond;

		// 通常攻撃: スーパーアーマー発動確率（プレイヤーキャラクタの攻撃）
        var normalAI = GetComponent<NormalAI>();
        normalAI.enemyNormalSuperArmorRate = initialParameter.enemyNormalSuperArmorRate;

        // 敵スキル攻撃: スーパーアーマー発動確率
        var loopLength = Mathf.Max (1, normalAI.attackMotionWeight.Length);
        // Same sizing as in the player version: max(1, number of attack motion weights) copies of
        // one rate.
        var enemyAttacksSuperArmorRate = new float[loopLength];
        for (var i = 0; i < loopLength; i++) {
            enemyAttacksSuperArmorRate [i] = initialParameter.enemyAttacksSuperArmorRate;
        }
        normalAI.enemyAttacksSuperArmorRate = enemyAttacksSuperArmorRate;

		// 通常スキル攻撃: スーパーアーマー発動確率（敵キャラクタの攻撃）
        var skillAI = GetComponent<SkillAI>();
        if (skillAI != null) {
			skillAI.enemySuperArmorRate = initialParameter.enemySkillSuperArmorRate;
			skillAI.criticalProbability = initialParameter.skillCriticalProbability;
        }

		// スキル発動確率
		var skillModeSwitcher = GetComponent<EnemySkillModeSwitcher>();
		// Only enemies that have an EnemySkillModeSwitcher get the skill chance, the interval and
		// the combo threshold.
		if (skillModeSwitcher != null) {
			skillModeSwitcher.invokeSkillProbability        = initialParameter.invokeSkillProbability;
			skillModeSwitcher.skillIntervalTime             = initialParameter.skillIntervalTime;
			skillModeSwitcher.counterThresholdComboOngoingTime = initialParameter.counterThresholdComboOngoingTime;
		}
    }

    /// <summary>
    /// 初期処理
    /// </summary>
    protected override void OnStart()
    {
        // 元のマテリアルを保持
        _originalSpriteMaterial = spriteRenderer.sharedMaterial;
    }

    /// <summary>
    /// 当たり判定
    /// </summary>
    /// <param name="other">可動範囲に侵入した何か</param>
    protected override void OnEnterTrigger2D(Collider2D other)
    {
        // バリア上に乗った場合
        var barrier = other.GetComponent<BarrierRangeTrigger>();
        // Barriers are checked before items, and a match returns at once even when the unit is
        // dead, so a collider that is a valid barrier is never treated as an item.
        if (barrier != null && barrier.IsValid(this))
        {
            // 死亡している場合はバリアを書かない
            if (unitContext.parameter.isDead) return;

            // バリア起動
            unitContext.parameter.barrier = barrier;

            // バリア上AIへ切り替え
            _brain.SwitchMode(BattleUnitMode.IN_BARRIER);
            return;
        }

        // 回復アイテム取得
        var itemTrigger = other.GetComponent<RecoveryItemRangeTrigger>();
        // IsValid on the trigger decides whether this unit may pick the item up; a dead unit
        // leaves it without effect.
        if (itemTrigger != null && itemTrigger.IsValid(this))
        {
            // 死亡している場合は発動させない
            if (unitContext.parameter.isDead) return;

            // Item types other than Power, Hp and Fever fall through with no effect.
            switch (itemTrigger.itemType)
            {
                case RecoveryItemRangeTrigger.RecoveryItemType.Power:
                    RecoverPower(itemTrigger);
                    break;

                case RecoveryItemRangeTrigger.RecoveryItemType.Hp:
                    RecoverHp(itemTrigger);
                    break;

                case RecoveryItemRangeTrigger.RecoveryItemType.Fever:
                    FeverTime(itemTrigger);
                    break;
            }
            return;
        }
    }

    /// <summary>
    /// 当たり判定
    /// </summary>
    /// <param name="other">可動範囲から退去した何か</param>
    protected override void OnExitTrigger2D(Collider2D other)
    {
        // バリアから退去したか
        var barrier = other.GetComponent<BarrierRangeTrigger>();
        // Only a barrier leaving matters here; any other collider leaving is ignored.
        if (barrier == null) return;

        // 自分が退去したか
        if (unitContext.parameter.barrier != barrier) return;

        // バリアから退去
        unitContext.parameter.barrier = null;

        // アウトバリアAIへ切り替え
        if (_brain.mode == BattleUnitMode.INACTIVE) return;
        // A frozen unit (INACTIVE) stays frozen after leaving the barrier; in any other mode the
        // brain is asked to go back to IDLE.
        _brain.SwitchMode(BattleUnitMode.IDLE);
    }

    /// <summary>
    /// 非表示化時
    /// </summary>
    private void OnDisable()
    {
        // 攻略終了後に無効化された場合
        if (battleContext == null)
        {
            // battleContext is set only by Init, so a unit disabled without Init skips removal and
            // destruction.
            return;
        }

        // ユニットリストから削除
        battleContext.RemoveUnit(this);

        // バッドステータスもリセット
        unitContext.parameter.badStatus = null;
		
        // 少し遅らせてオブジェクトを破棄
        Destroy(gameObject, destroyDelayTime);
    }

    /// <summary>
    /// ダメージを受けた際の処理
    /// </summary>
    /// <param name="trigger">ダメージの種類</param>
    protected override void OnDamage(AttackRangeTrigger trigger)
    {
        // Passed to whichever AI is current, so how damage is handled depends on the mode.
        _brain.OnDamage(trigger);
    }

    /// <summary>
    /// 回復を受けた際の処理
    /// </summary>
    /// <param name="trigger">回復の種類</param>
    protected override void OnHeal(AttackRangeTrigger trigger)
    {
        _brain.OnHeal(trigger);
    }

    /// <summary>
    /// スキルを発動させる
    /// </summary>
    /// <returns>発動させたか否か</returns>
    public bool InvokeSkill()
    {
        // 発動できない場合は何もしない
        if (!CanInvokeSkill()) return false;

        // 強制的にスキルAIへ切り替え
        _brain.SwitchMode(BattleUnitMode.EXECUTE_SKILL);
        // True means the switch was requested: unless the brain forces switches, the current AI
        // decides when the mode really changes.
        return true;
    }

    /// <summary>
    /// スキルを発動させれるか
    /// </summary>
    /// <returns>発動できるか否か</returns>
    public bool CanInvokeSkill()
    {
        // 通常AI以外は変更しない
        if (_brain.mode != BattleUnitMode.IDLE) return false;

        // 対戦相手がいない場合は何もしない
        if (helper.GetOhters().Count == 0) return false;
        
        // スキルを発動できない場合は何もしない
        if (!unitContext.IsAvailableSkill()) return false;
        // Every earlier check must pass: the brain is IDLE, helper.GetOhters() has at least one
        // unit, and unitContext.IsAvailableSkill() holds. Then at least one skill charge is
        // needed.
        return unitContext.parameter.skillCount > 0;
    }

    /// <summary>
    /// 必殺技を発動させる
    /// </summary>
    /// <returns>発動させたか否か</returns>
    public bool InvokeUltraSkill()
    {
        // 発動できない場合は何もしない
        if (!CanInvokeUltraSkill()) return false;

        // 強制的に必殺技AIへ切り替え
        _brain.SwitchMode(BattleUnitMode.EXECUTE_ULTRA_SKILL);
        return true;
    }

    /// <summary>
    /// 必殺技を発動させれるか
    /// </summary>
    /// <returns>発動できるか否か</returns>
    public bool CanInvokeUltraSkill()
    {
        // 必殺技が存在しない場合は何もしない
        if (!_brain.ExistsAI(BattleUnitMode.EXECUTE_ULTRA_SKILL)) return false;
        
        // 通常AI以外は変更しない
        if (_brain.mode != BattleUnitMode.IDLE) return false;

        // 対戦相手がいない場合は何もしない
        if (helper.GetOhters().Count == 0) return false;
        
        // スキルを発動できない場合は何もしない
        if (!unitContext.IsAvailableSkill()) return false;
        // Needs stored power at or above the setting; for example, a power of 100 with
        // ultraSkillUsePower 100 is enough, and 99 is not.
        return unitContext.parameter.ultraSkillPower >= aiSetting.ultraSkillUsePower;
    }

    /// <summary>
    /// フィーバーに突入する
    /// </summary>
    /// <param name="itemTrigger">アイテムの情報</param>
    public void FeverTime(RecoveryItemRangeTrigger itemTrigger)
    {
        _brain.OnFeverTime(itemTrigger);
    }

    /// <summary>
    /// 力を溜める
    /// </summary>
    /// <param name="itemTrigger">回復アイテムの情報</param>
    public void RecoverPower(RecoveryItemRangeTrigger itemTrigger)
    {
        _brain.OnRecoverPower(itemTrigger);
    }

    /// <summary>
    /// スキルを回復する
    /// </summary>
    /// <param name="itemTrigger">回復アイテムの情報</param>
    public void RecoverHp(RecoveryItemRangeTrigger itemTrigger)
    {
        _brain.OnRecoverHp(itemTrigger);
    }

    /// <summary>
    /// 表示フィルター
    /// </summary>
    public void Show()
    {
        effect.ShowEffect();
        spriteRenderer.enabled = true;
        boxCollider2D.enabled = true;
        // A dynamic body again, so physics moves the unit; Hide made it kinematic.
        rigidbody2D.isKinematic = false;

        // アタッチされたエフェクトをアクティブ化
        foreach (var bodyEffect in bodyEffects)
        {
            bodyEffect.SetActive(true);
        }

        // UI表示通知
        unitContext.NoticeShow();
    }

    /// <summary>
    /// 非表示フィルター
    /// </summary>
    public void Hide()
    {
        effect.HideEffect();
        spriteRenderer.enabled = false;
        // While hidden the body is kinematic and the collider is off, so the unit is not moved by
        // physics and cannot raise triggers, including attack hits.
        rigidbody2D.isKinematic = true;
        boxCollider2D.enabled = false;

        // アタッチされたエフェクトを非アクティブ化
        foreach (var bodyEffect in bodyEffects)
        {
            bodyEffect.SetActive(false);
        }

        // UI非表示
        unitContext.NoticeHide();
    }

    /// <summary>
    /// スプライトのｼｪｲﾀﾞ を変更する
    /// </summary>
    /// <param name="material">ｼｪｲﾀﾞ</param>
    public override void SetSpriteMaterial(Material material)
    {
        // Sets the shared material, so OnStart must already have stored the previous one for
        // UnsetSpriteMaterial to restore.
        spriteRenderer.sharedMaterial = material;
    }

    /// <summary>
    /// スプライトのｼｪｲﾀﾞを元に戻す
    /// </summary>
    public override void UnsetSpriteMaterial()
    {
        // Restores the material captured in OnStart.
        spriteRenderer.sharedMaterial = _originalSpriteMaterial;
    }

    /// <summary>
    /// スキルカウンター強制停止
    /// </summary>
    public void StopSkillCounter()
    {
        // Enemies have no skill counter, so for them this does nothing.
        if (_skillCounter == null) return;
        _skillCounter.Stop();
    }

    /// <summary>
    /// スキルカウンター強制開始
    /// </summary>
    public void ResumeSkillCounter()
    {
        if (_skillCounter == null) return;
        _skillCounter.Resume();
    }

    /// <summary>
    /// 円形の攻撃範囲を追加する
    /// </summary>
    [ContextMenu("Add Attack Range(Circle)")]
    public void AddCircleAttackRange()
    {
        // Needs a direct child named "Colliders"; the new range starts inactive and is tied to
        // this unit.
        var colliders = transform.FindChild("Colliders").gameObject;
        var attackRange = GameObjectUtility.AddChild("Attack Range", colliders);
        attackRange.AddComponent<AttackRangeTrigger>().unit = this;
        attackRange.SetActive(false);

        var circleCollider = attackRange.AddComponent<CircleCollider2D>();
        circleCollider.isTrigger = true;
    }

    /// <summary>
    /// 矩形の攻撃範囲を追加する
    /// </summary>
    [ContextMenu("Add Attack Range(Box)")]
    public void AddBoxAttackRange()
    {
        var colliders = transform.FindChild("Colliders").gameObject;
        var attackRange = GameObjectUtility.AddChild("Attack Range", colliders);
        attackRange.AddComponent<AttackRangeTrigger>().unit = this;
        attackRange.SetActive(false);

        var boxCollider = attackRange.AddComponent<BoxCollider2D>();
        boxCollider.isTrigger = true;
    }

    /// <summary>
    /// 弾のローダーを追加する
    /// </summary>
    [ContextMenu("Add Attack Loader(Bullet)")]
    public void AddBulletLoader()
    {
        var colliders = transform.FindChild("Colliders").gameObject;
        var loader = GameObjectUtility.AddChild("Bullet Loader", colliders);
        loader.AddComponent<BulletRangeLoader>().unit = this;
        loader.SetActive(false);
    }

    /// <summary>
    /// 直接攻撃のローダーを追加する
    /// </summary>
    [ContextMenu("Add Attack Loader(Direct Attack)")]
    public void AddDirectAttackLoader()
    {
        var colliders = transform.FindChild("Colliders").gameObject;
        var loader = GameObjectUtility.AddChild("Direct Attack Loader", colliders);
        loader.AddComponent<DirectAttackRangeLoader>().unit = this;
        loader.SetActive(false);
    }

    /// <summary>
    /// ターゲット範囲を追加する
    /// </summary>
    [ContextMenu("Add Target Range")]
    public void AddTargetRange()
    {
        var colliders = transform.FindChild("Colliders").gameObject;
        var targetRange = GameObjectUtility.AddChild("Target Range", colliders);
        targetRange.AddComponent<TargetRangeTrigger>().unit = this;
        targetRange.SetActive(false);

        var boxCollider = targetRange.AddComponent<BoxCollider2D>();
        boxCollider.isTrigger = true;
    }

    /// <summary>
    /// エフェクトを追加する
    /// </summary>
    [ContextMenu("Add Effect")]
    public void AddEffect()
    {
        AddEffectLoader("Effect");
    }

    /// <summary>
    /// 自動破棄されるエフェクトを追加する
    /// </summary>
    [ContextMenu("Add Effect(Auto Destory)")]
    public void AddAutoDestoryEffect()
    {
        var loader = AddEffectLoader("Effect");
        loader.autoDestoryEffect = true;
    }

    /// <summary>
    /// エフェクトローダーを追加する
    /// </summary>
    /// <param name="name">オブジェクト名</param>
    /// <returns>追加したローダー</returns>
    private EffectLoader AddEffectLoader(string name)
    {
        var effects = transform.FindChild("Effects").gameObject;
        var loader = GameObjectUtility.AddChild<EffectLoader>(name, effects);
        loader.gameObject.SetActive(false);
        return loader;
    }

    /// <summary>
    /// SEを追加する
    /// </summary>
    [ContextMenu("Add SE")]
    public void AddSE()
    {
        var sounds = transform.FindChild("Sounds").gameObject;
        var loader = GameObjectUtility.AddChild<AudioSELoader>("SE", sounds);
        loader.gameObject.SetActive(false);
    }

    /// <summary>
    /// 必殺技エフェクトを追加する
    /// </summary>
    [ContextMenu("Add Ultra Skill Effect")]
    public void AddUltraSkillEffect()
    {
        var unitComponent = GetComponentInChildren<UnitComponent>();
        var ultraSkillEffect = GameObjectUtility.AddChild<UltraSkillEffect>("Ultra Skill", unitComponent.gameObject);
        unitComponent.ultraSkillEffect = ultraSkillEffect;
        unitComponent.cameraEffect = GameObjectUtility.AddChild<CameraEffect>("Camera Effect", unitComponent.gameObject);
        unitComponent.targetEffect = GameObjectUtility.AddChild<BattleUnitEffect>("Target Effect", unitComponent.gameObject);
    }

    /// <summary>
    /// プレハブ適用前の状態に整える
    /// </summary>
    [ContextMenu("Prepare Apply")]
    public void PrepareApply()
    {
        // Puts the prefab in its visible, active, physics-driven state: the sprite and animator
        // on, a dynamic body and a solid collider.
        gameObject.SetActive(true);

        // スプライトを表示状態に
        var sprite = transform.FindChild("Sprite").gameObject;
        sprite.SetActive(true);
        spriteRenderer = sprite.GetComponent<SpriteRenderer>();
        spriteRenderer.enabled = true;

        // The Animator is guaranteed by RequireComponent, so this lookup is not null-checked.
        GetComponent<Animator>().enabled = true;
        rigidbody2D.isKinematic = false;
        collider2D.enabled = true;
        collider2D.isTrigger = false;

        // PlaySpeed is optional and is switched off when it is present.
        var playSpeed = GetComponent<PlaySpeed>();
        if (playSpeed != null)
        {
            playSpeed.enabled = false;
        }

        // Every UnitAI on the object gets its own PrepareApply.
        foreach (var unitAI in GetComponents<UnitAI>())
        {
            unitAI.PrepareApply();
        }

        // Each of these child components must exist, since the results are used without null
        // checks.
        GetComponentInChildren<UnitCollider>().PrepareApply();
        GetComponentInChildren<UnitComponent>().PrepareApply();
        GetComponentInChildren<UnitEffect>().PrepareApply();
        GetComponentInChildren<UnitSound>().PrepareApply();
        GetComponentInChildren<UnitVoice>().PrepareApply();
    }
}
