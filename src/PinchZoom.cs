using UnityEngine;

/// <summary>
/// Zooms this object's orthographic camera with a two-finger pinch, between zoomMin and zoomMax
/// (orthographic sizes).
/// </summary>
[RequireComponent(typeof(Camera))]
public class PinchZoom : MonoBehaviour
{
	public float zoomMin = 0.5f;
	public float zoomMax = 1f;
	public float speed = 0.005f;

	void Update()
	{
		if (Input.touchCount != 2) return;
		Touch a = Input.GetTouch(0), b = Input.GetTouch(1);
		float before = ((a.position - a.deltaPosition) - (b.position - b.deltaPosition)).magnitude;
		float now = (a.position - b.position).magnitude;
		// Fingers apart zoom in (a smaller size).
		Camera cam = GetComponent<Camera>();
		cam.orthographicSize = Mathf.Clamp(cam.orthographicSize - (now - before) * speed, zoomMin, zoomMax);
	}
}
