/// <summary>
/// Contract for a battle log entry, exposing its text through a read-only property.
/// </summary>
public interface BattleLogItem
{
	string LogText { get; }
}
