/*
 * A stage whose left and right walls can be moved at run time. OnInit finds the walls by type, and
 * each slide call rewrites a wall's x and refreshes the side positions that the overridden
 * properties return. It also switches background tiles between their normal and fever variants.
 */
using UnityEngine;

public class BattleStageExtra : BattleStage
{
	GameObject leftWall;
	GameObject rightWall;
	
	/// <summary>
	/// These hide the base class's fields of the same name; the overridden properties read these,
	/// which are refreshed after each slide.
	/// </summary>
	private Vector2  		_leftSide;
	private Vector2  		_rightSide;
	
	public override Vector2 leftSidePosition
	{
		get { return _leftSide; }
	}
	public override Vector2 rightSidePosition
	{
		get { return _rightSide; }
	}

	protected override void OnInit() {
		base.OnInit();

		foreach (var w in walls) {
			var wall = w.GetComponent<StageWall>();
			switch (wall.type) {
			case StageWall.WallType.Left:
				leftWall = w;
				break;
			case StageWall.WallType.Right:
				rightWall = w;
				break;
			}
		}
		updateWallPositionInfo();
	}
	
	/// <summary>
	/// Places both walls at the same x.
	/// </summary>
	public override void slideWalls(float x)
	{
		leftWall.transform.position = new Vector3(x, leftWall.transform.position.y, leftWall.transform.position.z);
		rightWall.transform.position = new Vector3(x, rightWall.transform.position.y, rightWall.transform.position.z);
		updateWallPositionInfo();
	}
	
	public override void slideWall(StageWall.WallType wallType,float x)
	{
		switch (wallType) {
		case StageWall.WallType.Left:
			leftWall.transform.position = new Vector3(x, leftWall.transform.position.y, leftWall.transform.position.z);
			break;
		case StageWall.WallType.Right:
			rightWall.transform.position = new Vector3(x, rightWall.transform.position.y, rightWall.transform.position.z);
			break;
		}
		updateWallPositionInfo();
	}

	private void updateWallPositionInfo()
	{
		_leftSide  = leftWall.transform.position;
		_rightSide = rightWall.transform.position;
	}
	
	
	#region feverStage
	/// <summary>
	/// Tiles with no object have no component and are skipped; a missing variant is left alone.
	/// </summary>
	public override void SwitchNormalFeverStage(bool switchFromNormalToFever) {
		//背景パネルの背景を切り替える。
		foreach (var panel in this.panels) {
			foreach (var panelItem in panel.panelObjList) {
				if (panelItem.component == null) {
					continue;
				}
				
				if (panelItem.component.normal != null) {
					panelItem.component.normal.SetActive(!switchFromNormalToFever);
				}
				if (panelItem.component.fever != null) {
					panelItem.component.fever.SetActive(switchFromNormalToFever);
				}
			}
		}
	}
	#endregion
}
