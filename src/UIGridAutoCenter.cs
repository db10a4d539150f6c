using UnityEngine;

/// <summary>
/// Keeps a UIGrid's children centred on the grid's original position, whatever their
/// number; set RePostionNow after changing the children.
/// </summary>
[RequireComponent(typeof(UIGrid))]
public class UIGridAutoCenter : MonoBehaviour
{
	public bool RePostionNow;

	private Vector3 origin;

	void Awake()
	{
		origin = transform.localPosition;
	}

	void Update()
	{
		if (!RePostionNow) return;
		RePostionNow = false;
		UIGrid grid = GetComponent<UIGrid>();
		grid.Reposition();
		int count = 0;
		foreach (Transform t in transform)
			if (t.gameObject.activeSelf) count++;
		// Along the grid's line the cells run from 0 (rightwards, or downwards when vertical).
		int perLine = grid.maxPerLine > 0 ? Mathf.Min(count, grid.maxPerLine) : count;
		if (grid.arrangement == UIGrid.Arrangement.Horizontal) {
			transform.localPosition = new Vector3(origin.x - Mathf.Max(0, perLine - 1) * grid.cellWidth * 0.5f, origin.y, origin.z);
		} else {
			transform.localPosition = new Vector3(origin.x, origin.y + Mathf.Max(0, perLine - 1) * grid.cellHeight * 0.5f, origin.z);
		}
	}
}
