/*
 * Pushes a view center along one axis so that a chosen point stays inside the view. The point is
 * converted into the given transform's local space, and the half size of the view at the point's
 * depth is worked out as depth times the tangent of half the zoom angle, multiplied by aspect for
 * the horizontal axis. If the point lies beyond that half size on its side, the center moves by
 * the excess. For example, with depth 10 and zoom 60, the half height is about 5.77; a Top point
 * at y 8 with center 0 moves the center up by about 2.23.
 */
using UnityEngine;

[System.Serializable]
public class OffscreenPoint
{
    public enum PointLocation {
        Top,
        Bottom,
        Left,
        Right
    }

    public PointLocation location;
    public Transform point;
    
    public Vector3 ApplyOffScreen(Vector3 center, Transform transform, float zoom, float aspect) {

        // The location picks the axis and sign, and Left and Bottom use -1 so that delta measures
        // the distance toward the negative side.
        switch (location) {
            case PointLocation.Right: {
                center = this.ApplyOffScreenX(center, transform, zoom, aspect, 1.0f);
                break;
            }
            case PointLocation.Left: {
                center = this.ApplyOffScreenX(center, transform, zoom, aspect, -1.0f);
                break;
            }
            case PointLocation.Top: {
                center = ApplyOffScreenY(center, transform, zoom, 1.0f);
                break;
            }
            case PointLocation.Bottom: {
                center = ApplyOffScreenY(center, transform, zoom, -1.0f);
                break;
            }
        }

        return center;
    }

    private Vector3 ApplyOffScreenX(Vector3 center, Transform transform, float zoom, float aspect, float sign) {
        Vector3 localPoint = transform.InverseTransformPoint(this.point.position);
        float delta = sign * (localPoint.x - center.x);
        // zoom is in degrees, hence the conversion to radians before Tan.
        float limit = localPoint.z * Mathf.Tan(zoom * 0.5f * Mathf.Deg2Rad) * aspect;
        // Only when delta exceeds the half-width is center shifted by delta - limit, which is
        // positive.
        if (delta <= limit) {
            return center;
        }
        center.x += sign * (delta - limit);
        return center;
    }

    private Vector3 ApplyOffScreenY(Vector3 center, Transform transform, float zoom, float sign) {
        Vector3 localPoint = transform.InverseTransformPoint(this.point.position);
        float delta = sign * (localPoint.y - center.y);
        float limit = localPoint.z * Mathf.Tan(zoom * 0.5f * Mathf.Deg2Rad);
        if (delta <= limit) {
            return center;
        }
        center.y += sign * (delta - limit);
        return center;
    }
}
