/// <summary>
/// ユニット(ボス部位含む)に付くコンポーネントの基底
/// </summary>
public abstract class UnitBaseBehaviour : BattleBehaviour
{
	protected BattleUnitBase unit;
	protected BattleUnitContext unitContext;

	/// <summary>
	/// Must run before a subclass uses unit or unitContext. It stores both, then passes the unit's
	/// battleContext to the base Init.
	/// </summary>
	public void Init(BattleUnitBase unit)
	{
		this.unit = unit;
		unitContext = unit.unitContext;
		Init(unit.battleContext);
	}
}
