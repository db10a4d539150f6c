/// <summary>
/// 通常ユニット(BattleUnit)に付くコンポーネントの基底
/// </summary>
public abstract class UnitBehaviour : BattleBehaviour
{
	protected BattleUnit unit;
	protected BattleUnitContext unitContext;

	/// <summary>
	/// Must run before a subclass uses unit or unitContext. It stores both, then hands the unit's
	/// battleContext to the base Init.
	/// </summary>
	public void Init(BattleUnit unit)
	{
		this.unit = unit;
		unitContext = unit.unitContext;
		Init(unit.battleContext);
	}
}
