/// <summary>
/// Listens for combo-count changes and re-tests every registered condition against the new count,
/// calling a condition's callback only when its active state flips.
/// </summary>
public class ComboSkillActiveStrategy : BattleSkillActiveStrategy
{
	protected override void OnInit()
	{
		battleContext.OnChangeComboCount += OnChangeComboCount;
	}

	private void OnChangeComboCount()
	{
		int count = battleContext.comboCount;
		foreach( var condition in effectiveConditions ) {
			bool isSatisfy = IsSatisfyCompareValue( count, condition.Key );
			// Unchanged states are skipped, so callbacks fire only on transitions.
			if( condition.Value.isActive == isSatisfy ) {
				continue;
			}
			condition.Value.isActive = isSatisfy;
			condition.Value.onChangeState( condition.Key, isSatisfy );
		}
	}
}
