/*
 * Holds where a tutorial overlay puts its pieces: an arrow and a hand, each as a position and
 * rotation vector, a target Rect with a circle flag, a camera flag and a UIAnchor side.
 */
using UnityEngine;

public class OverlayInfo
{
	public OverlayInfo.ItemInfo ArrowInfo;

	public OverlayInfo.ItemInfo HandInfo;

	public OverlayInfo.RectInfo TargetInfo;

	public bool UseCamera;

	public UIAnchor.Side Side;

	public class ItemInfo
	{
		public Vector3 pos;

		public Vector3 rot;

		public ItemInfo(Vector3 p, Vector3 r)
		{
			this.pos = p;
			this.rot = r;
		}
	}

	public class RectInfo
	{
		public Rect rect;

		public bool circle;

		/// <summary>
		/// Built with only a Rect, circle is true.
		/// </summary>
		public RectInfo(Rect r, bool b = true)
		{
			this.rect = r;
			this.circle = b;
		}
	}

	/// <summary>
	/// This overload sets Side to Center; use the other one to choose a side.
	/// </summary>
	public OverlayInfo(OverlayInfo.ItemInfo arrow, OverlayInfo.ItemInfo hand, OverlayInfo.RectInfo target, bool useCamera = false)
	{
		this.ArrowInfo = arrow;
		this.HandInfo = hand;
		this.TargetInfo = target;
		this.UseCamera = useCamera;
		this.Side = UIAnchor.Side.Center;
	}

	public OverlayInfo(OverlayInfo.ItemInfo arrow, OverlayInfo.ItemInfo hand, OverlayInfo.RectInfo target, UIAnchor.Side side, bool useCamera = false)
	{
		this.ArrowInfo = arrow;
		this.HandInfo = hand;
		this.TargetInfo = target;
		this.UseCamera = useCamera;
		this.Side = side;
	}
}
