/*
 * Registers this MonoBehaviour with a BattleStage when Init runs, or in Awake if stage is already
 * set, and unregisters it on destroy; it also holds one child panel object.
 */
using UnityEngine;

public class BattleField : MonoBehaviour
{
	[HideInInspector]
	public BattleStage stage;

	[HideInInspector]
	public GameObject panel;
	
	public void Init(BattleStage stage)
	{
		this.stage = stage;
		stage.AddFieldObject(this);
	}
	
	private void Awake()
	{
		if (stage == null) {
			return;
		}

		stage.AddFieldObject(this);
	}

	public void SetPanel(GameObject panel)
	{
		this.panel = GameObjectUtility.AddChild(gameObject, panel);
	}

	public void ClearPanal()
	{
		Destroy(panel);
		panel = null;
	}

	private void OnDestroy()
	{
		if (stage == null) {
			return;
		}
		
		stage.RemoveFieldObject(this);
	}
}
