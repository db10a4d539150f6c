/*
 * Each frame, Update turns the frontmost player's x position into a whole distance. Only when that
 * distance beats the best so far does it save it, then refresh the friend panel, the next friend
 * info and the next reward info, in that order.
 */
using UnityEngine;

/// <summary>
/// SPモードで味方の先頭が進んだ距離を数え、距離の変化をバトルに伝える
/// </summary>
public class SpModeDistanceCounter : BattleBehaviour
{
	/// <summary>
	/// Starts at -1 so the first reading, even 0, counts as progress and sends the first updates.
	/// </summary>
	private int _distance = -1;

	/// <summary>
	/// 味方の先頭の位置を表示用の距離に換算したもの
	/// </summary>
	public float GetVirtualDistance()
	{
		if (context.players.Count == 0) return Mathf.Max(_distance, 0);
		float front = float.MinValue;
		foreach (var player in context.players)
		{
			front = Mathf.Max(front, player.transform.position.x);
		}
		// Example: a front x of 250 with a conversion of 10 gives 25.0. Update truncates, so 25.9
		// would also give 25.
		return front / context.setting.spMode.SpModeDisConversion;
	}

	private void Update()
	{
		int distance = (int)GetVirtualDistance();
		if (distance <= _distance) return;
		_distance = distance;
		context.SaveCompetitionDistance(distance);
		context.DispFriendPanel(distance);
		context.UpdateNextFriendInfo(distance);
		context.UpdateNextRewradInfo(distance);
	}
}
