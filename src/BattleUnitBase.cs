using UnityEngine;

/// <summary>
/// バトル中のユーザ、敵の情報
/// </summary>
public abstract class BattleUnitBase : MonoBehaviour
{
	private BattleContext _battleContext = null;
	private BattleUnitContext _unitContext = null;
	private BattleUnitHelper _helper = null; 

	private UnitComponent _component = null;
	private UnitEffect _effect = null;
	private UnitSound _sound = null;
	private UnitVoice _voice = null;

	private ComboCounter _comboCounter;
	private BoxCollider2D _boxCollider2D;

	/// <summary>
	/// バトルフィールド情報
	/// </summary>
	public BattleContext battleContext { get { return _battleContext; } }

	/// <summary>
	/// ユニット情報
	/// </summary>
	public BattleUnitContext unitContext { get { return _unitContext; } }

	/// <summary>
	/// ヘルパーオブジェクト
	/// </summary>
	public BattleUnitHelper helper { get { return _helper; } }

	/// <summary>
	/// ユニット挙動
	/// </summary>
	public virtual BattleUnitBrainBase brain { get { return null; } }

	/// <summary>
	/// ユニットコンポーネント
	/// </summary>
	public UnitComponent component { get { return _component; } }

	/// <summary>
	/// エフェクト
	/// </summary>
	public UnitEffect effect { get { return _effect; } }

	/// <summary>
	/// サウンド 
	/// </summary>
	public UnitSound sound { get { return _sound; } }

    /// <summary>
    /// ボイス（掛け声）
    /// </summary>
    public UnitVoice voice { get { return _voice; } }

	/// <summary>
	/// 親
	/// </summary>
	public virtual Transform parent { get { return transform.parent; } }

	/// <summary>
	/// スキルもしくは必殺技発動状態時の攻撃力倍率
	/// </summary>
	public float skillDamageFactor
	{
		// The damage multiplier depends on the current attack type; normal attacks always use 1.
		get {
			switch (unitContext.parameter.attackType) {
			case AttackType.SKILL:
				return unitContext.parameter.skillDamageFactor;
			case AttackType.ULTRA_SKILL:
				return unitContext.parameter.ultraSkillDamageFactor;
			default:
				return 1;
			}
		}
	}

	/// <summary>
	/// サイズ情報
	/// </summary>
	public BoxCollider2D boxCollider2D { get { return _boxCollider2D; } }

	/// <summary>
	/// 中心座標取得
	/// </summary>
	public Vector3 center { get { return transform.TransformPoint(boxCollider2D.center); } }

	/// <summary>
	/// 高さ
	/// </summary>
	public float height
	{
		get
        {
            // Returns the world y of the bottom edge of the box. For example, a center y of 0.5
            // and a size y of 1 give a local y of 0, which is then transformed.
            var centerOffset = boxCollider2D.center;
            centerOffset.y -= boxCollider2D.size.y / 2;

            return transform.TransformPoint(centerOffset).y;
        }
	}

	/// <summary>
	/// 戦闘位置
	/// </summary>
	public virtual Vector3 playAreaPosition { get { return transform.localPosition; } set { transform.localPosition = value; } }

	/// <summary>
	/// ボスの部位か
	/// </summary>
	public virtual bool IsBossPart { get { return false; } }

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="type">ユニットの種類</param>
	/// <param name="initialParameter">ユニットの初期パラメータ</param>
	/// <param name="context">バトルフィールド全体の情報</param>
	protected void Init(UnitType type, BattleUnitParameter initialParameter, BattleContext context)
	{
		// Builds a fresh runtime parameter set from the initial parameters; the other overload
		// lets the caller reuse an existing one.
		var parameter = new BattleUnitRuntimeParameter(type, initialParameter);
		Init(type, initialParameter, parameter, context);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="type">ユニットの種類</param>
	/// <param name="initialParameter">ユニットの初期パラメータ</param>
	/// <param name="parameter">ユニットの実行時パラメータ</param>
	/// <param name="context">バトルフィールド全体の情報</param>
	protected void Init(UnitType type, BattleUnitParameter initialParameter, BattleUnitRuntimeParameter parameter,
						BattleContext context)
	{

		_battleContext = context;

		_unitContext = new BattleUnitContext();
		_unitContext.battleContext = context;
		_unitContext.unit = this;
		_unitContext.initialParameter = initialParameter;
		_unitContext.parameter = parameter;

		// サーバーの値で初期値を上書き
		if (_battleContext.useServerValues) {
			// Server values have to overwrite the initial settings before ResetParameter derives
			// the runtime state from them.
			ApplyServerValues ();
		}

		// パラメータ更新
		_unitContext.ResetParameter();

		_component = GetComponentInChildren<UnitComponent>();
		if (_component != null)
		{
			component.Init(this);
		}

		_effect = GetComponentInChildren<UnitEffect>();
		if (_effect != null)
		{
			effect.Init(this);
		}

		// ユニット自信の衝突判定にも自分を設定しておく
		var collider = GetComponentInChildren<UnitCollider>();
		if (collider != null)
		{
			collider.unit = this;
		}

		_sound = GetComponentInChildren<UnitSound>();
        _voice = GetComponentInChildren<UnitVoice>();

		// This is null if the required collider is not a BoxCollider2D, and center and height
		// depend on it.
		_boxCollider2D = collider2D as BoxCollider2D;

		// プレイヤーキャラクの場合はここで終了
		if (type == UnitType.PLAYER) return;

		// プレイヤー以外はコンボカウンターを付与
		_comboCounter = gameObject.AddComponent<ComboCounter>();
		// Only non-player units count combos, which is why IncrementCombo does nothing on players.
		_comboCounter.Init(this);
	}

	/// <summary>
	/// サーバーで取得した値で初期設定値を上書きする
	/// </summary>
	protected virtual void ApplyServerValues()
	{}

	/// <summary>
	/// 初期処理
	/// </summary>
	private void Start()
	{
		// The unit is added to the battle in Start rather than Init, so it is not in the unit list
		// during the frame it was initialised.
		_battleContext.AddUnit(this);

		// ヘルパー関数
		_helper = gameObject.AddComponent<BattleUnitHelper>();

		// 子クラスの処理
		OnStart();
	}

	/// <summary>
	/// 初期処理
	/// </summary>
	protected virtual void OnStart()
	{}

	/// <summary>
	/// 当たり判定
	/// </summary>
	/// <param name="other">可動範囲に侵入した何か</param>
	private void OnTriggerEnter2D(Collider2D other)
	{
		// 攻撃範囲かどうか
		var attackTrigger = other.GetComponent<AttackRangeTrigger>();
		if (attackTrigger != null && attackTrigger.IsValid(this))
		{
			// ダメージを受けた場合
			if (attackTrigger.damageType == AttackRangeTrigger.DamageType.Attack)
			{
				// 無敵運営機能対応
				if (_unitContext.parameter.DebugStatus.ReceiveHitInvalid != null)
				{
					// Damage blocked this way shows no miss text and never reaches OnDamage.
					return;
				}

				// Qte無敵状態
				if (_unitContext.invincibleMode)
				{
					return;
				}

                // 不死モードとかではなければミスチェックする
                if (_unitContext.IsAllowMissYourHit() && attackTrigger.unit.unitContext.IsMissMyHit())
                {
					// ダメージミスを表示させる
					_helper.ShowDamageText(DamageTextType.MISS);
					return;
                }
				OnDamage(attackTrigger);

				return;
			}
			// Any attack trigger whose damage type is not DAMAGE counts as a heal.
			OnHeal(attackTrigger);

			return;
		}

		// Attack triggers are consumed above, so subclasses only ever see triggers that are not
		// attack triggers.
		OnEnterTrigger2D(other);
	}

	/// <summary>
	/// 当たり判定
	/// </summary>
	/// <param name="other">可動範囲から退去した何か</param>
	private void OnTriggerExit2D(Collider2D other)
	{
		OnExitTrigger2D(other);
	}

	/// <summary>
	/// 当たり判定
	/// </summary>
	/// <param name="other">可動範囲に侵入した何か</param>
	protected virtual void OnEnterTrigger2D(Collider2D other)
	{}

	/// <summary>
	/// 当たり判定
	/// </summary>
	/// <param name="other">可動範囲から退去した何か</param>
	protected virtual void OnExitTrigger2D(Collider2D other)
	{}

	/// <summary>
	/// ダメージを受けた際の処理
	/// </summary>
	/// <param name="trigger">ダメージの種類</param>
	protected virtual void OnDamage(AttackRangeTrigger trigger)
	{}

	/// <summary>
	/// 回復を受けた際の処理
	/// </summary>
	/// <param name="trigger">回復の種類</param>
	protected virtual void OnHeal(AttackRangeTrigger trigger)
	{}

	/// <summary>
	/// コンボをカウントさせる
	/// </summary>
	/// <param name="trigger">攻撃の情報</param>
	public void IncrementCombo(AttackRangeTrigger trigger)
	{
		if (_comboCounter == null) return;

		_comboCounter.IncrementCombo(trigger);
	}


	/// <summary>
	/// スプライトのｼｪｲﾀﾞ を変更する
	/// </summary>
	/// <param name="material">ｼｪｲﾀﾞ</param>
	public virtual void SetSpriteMaterial(Material material)
	{}

	/// <summary>
	/// スプライトのｼｪｲﾀﾞを元に戻す
	/// </summary>
	public virtual void UnsetSpriteMaterial()
	{}

	/// <summary>
	/// 必殺技を発動できるか
	/// </summary>
	/// <returns>必殺技発動可否</returns>
	public bool IsAvailableUltraSkill()
	{
		// This throws if the brain is null, which it is in the base class.
		return brain.ExistsAI(BattleUnitMode.EXECUTE_ULTRA_SKILL);
	}

	/// <summary>
	/// HP0時通知
	/// </summary>
	public virtual void OnHpZero()
	{
		battleContext.DieUnit(this);
	}
}
