using UnityEngine;

/// <summary>
/// Flags that keep a second button press out while one action is still running.
/// </summary>
public class ButtonUtility : Singleton<ButtonUtility>
{
	public bool IsWorking;
	public bool IsWorkingForBattleResult;
}
