using UnityEngine;

/// <summary>
/// 無敵特性処理基底クラス
/// </summary>
public class InvincibleMode : MonoBehaviour
{
	/// <summary>
	/// 無敵特性を付加されたユニット
	/// </summary>
	protected BattleUnitBase unit;

	public virtual void Init(BattleUnitBase unit)
	{
		this.unit = unit;
		SetEvent();
	}

	/// <summary>
	/// イベントをセットする
	/// </summary>
	protected virtual void SetEvent()
	{}

	/// <summary>
	/// イベントをアンセットする
	/// </summary>
	protected virtual void UnsetEvent()
	{}

	/// <summary>
	/// 無敵開始時処理
	/// </summary>
	protected virtual void OnStartInvincible()
	{}

	/// <summary>
	/// 無敵終了時処理
	/// </summary>
	protected virtual void OnFinishInvincible()
	{}

	/// <summary>
	/// 破棄処理
	/// </summary>
	protected virtual void Destroy()
	{
		// Ends the effect before unsubscribing so a unit destroyed during fever gets its values
		// back.
		OnFinishInvincible();
		UnsetEvent();
	}

	void OnDestroy()
	{
		Destroy();
	}
}
