/*
 * Stretches a sprite into a line between two objects and spaces its direct children evenly along
 * that line. Convert runs once at Start and can be called again after the end points move.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// エリアマップの線
/// </summary>
public class AreaPathSprite : MonoBehaviour {
	public GameObject StartPoint = null;
	public GameObject EndPoint = null;
	public GameObject[] PathPoint = null;
	public int height;

	private List<Transform> childrenList = new List<Transform>();

	void Start()
	{
		Convert();
	}

	/// <summary>
	/// 変換
	/// </summary>
	public void Convert()
	{
		// 始点と終点の位置を調整する
		if (StartPoint != null && EndPoint != null)
		{
			float diffX = StartPoint.transform.localPosition.x - EndPoint.transform.localPosition.x;
			float diffY = StartPoint.transform.localPosition.y - EndPoint.transform.localPosition.y;
			// Atan2 of start minus end gives the angle of the line, and a line looks the same
			// turned 180°, so the direction of the subtraction does not matter. Example: start
			// (0,0) and end (30,40) give a midpoint of (15,20) and a width of 50.
			float rad = Mathf.Atan2(diffY, diffX);			// 2点間のラジアン
			float deg = rad * Mathf.Rad2Deg;				// なす角（ラジアン→度に変換）

			this.transform.localPosition = new Vector3(	(StartPoint.transform.localPosition.x + EndPoint.transform.localPosition.x) / 2,
														(StartPoint.transform.localPosition.y + EndPoint.transform.localPosition.y) / 2,
														0);
			this.transform.localRotation = Quaternion.Euler(0, 0, deg);

			// パーツの大きさを調整する
			UISprite sp = this.GetComponent<UISprite>();
			if (sp != null)
			{
				sp.width = (int)Mathf.Sqrt(diffX * diffX + diffY * diffY);
				sp.height = height;
			}
		}

		childrenList.Clear();

		GetFirstDepthChildren(this.transform);

		// With n children, child k is placed k/(n+1) of the way in world space, so 3 children land
		// at 0.25, 0.5 and 0.75 and none sits on an end point.
		int size = childrenList.Count;
		float i = 1f;
		foreach (Transform child in childrenList) {
			child.position = Vector3.Lerp (StartPoint.transform.position, EndPoint.transform.position, i / (size + 1));
			i++;
		}
	}

	private void GetFirstDepthChildren(Transform transformForSearch)
	{
		foreach (Transform transform in transformForSearch)
		{
			childrenList.Add(transform);
		}
	}
}
