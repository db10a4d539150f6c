/*
 * Get returns the one instance kept in DataBase and creates and stores it on first use, so every
 * caller reads and writes the same flags.
 */
using UnityEngine;

/// <summary>
/// バトル中に他のページから変更される値。DataBase に1つだけ保持する
/// </summary>
public class BattleRuntimeModel : ScriptableObject
{
	public bool useSummonstoneContinued;//召喚石でコンティニューしたか

	public static BattleRuntimeModel Get()
	{
		var instance = Singleton<DataBase>.Instance.GetModel<BattleRuntimeModel>();
		if (instance == null)
		{
			instance = ScriptableObject.CreateInstance<BattleRuntimeModel>();
			Singleton<DataBase>.Instance.SetModel<BattleRuntimeModel>(instance);
		}
		return instance;
	}
}
