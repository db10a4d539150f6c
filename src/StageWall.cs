using UnityEngine;

/// <summary>
/// Marks a wall as left or right; BattleStage reads this for side positions.
/// </summary>
public class StageWall : MonoBehaviour {
	public enum WallType {
		Left,
		Right
	}
	public WallType type;
}
