/*
 * Makes a player unit invincible during fever. When fever starts, it ends any bad status, raises
 * attack from the value saved at Init, fills the skill count and shows a status icon borrowed from
 * the thumbnail. When fever ends, it restores the attack, the skill label and the icon. The
 * invincibleMode flag on the unit context stops either handler from applying twice.
 */
using UnityEngine;

/// <summary>
/// 無敵フィーバーモード
/// </summary>
public class InvincibleFeverMode : InvincibleMode
{
	private UISprite _atcIconSprite;

	private UISprite _statusIconSprite;
	private InvisibleUIWidget _statusIconUiWidget;
	private UITweener _statusIconTween;
	private string _countMaxStr;

	private int _originAttack;

	public override void Init (BattleUnitBase unit)
	{
		//状態異常アイコンを借りる
		var iconObject = unit.unitContext.thumbnail.badStatusIcon;
		_statusIconSprite = iconObject.GetComponent<UISprite>();
		_statusIconUiWidget = iconObject.GetComponent<InvisibleUIWidget>();
		_statusIconTween	= iconObject.GetComponent<UITweener>();
		_countMaxStr = unit.unitContext.thumbnail.SkillCountMaxStr;
		// Attack is captured once here, before base.Init subscribes to the fever events. Both the
		// boosted value and the restored value come from it.
		_originAttack = unit.unitContext.parameter.attack;
		
		base.Init(unit);
	}

	protected override void SetEvent()
	{
		unit.battleContext.battleFeverComponent.OnStartFever += OnStartInvincible;
		unit.battleContext.battleFeverComponent.OnFinishFever += OnFinishInvincible;
	}

	protected override void UnsetEvent()
	{
		unit.battleContext.battleFeverComponent.OnStartFever -= OnStartInvincible;
		unit.battleContext.battleFeverComponent.OnFinishFever -= OnFinishInvincible;
	}

	protected override void OnStartInvincible()
	{
		base.OnStartInvincible();
		
		if (unit.unitContext.invincibleMode)
			return;
			
		//シールド状態異常を解除
		if(unit.unitContext.parameter.badStatus != null)
			unit.unitContext.parameter.badStatus.ForceFinish();

		//無敵モード適用
		unit.unitContext.invincibleMode = true;
		//攻撃力上昇
		var setting = unit.battleContext.startData.setting;
		var factor = setting.ftModeAttackIncreaseFactor;
		// The result is rounded up: base 101 with factor 1.25 gives 126.25, so attack becomes 127.
		unit.unitContext.parameter.attack = Mathf.CeilToInt(_originAttack * factor);
		//スキル回数最大
		unit.unitContext.ForceUpdateSkillCount(unit.unitContext.GetSkillCountMax);
		unit.unitContext.thumbnail.skillCountLabel.text = "∞";
		//ステータスアイコン表示
		_statusIconSprite.spriteName = "icon07";
		_statusIconUiWidget.Visible();
		_statusIconTween.enabled = true;
	}
	
	protected override void OnFinishInvincible()
	{
		base.OnFinishInvincible();
		if (! unit.unitContext.invincibleMode)
			return;
		
		unit.unitContext.invincibleMode = false;
		// Restoring the value saved at Init overwrites any attack change made during fever.
		unit.unitContext.parameter.attack = _originAttack;
		unit.unitContext.thumbnail.skillCountLabel.text = _countMaxStr;
		//ステータスアイコン非表示
		_statusIconUiWidget.Invisible();
		_statusIconTween.enabled = false;
	}
}
