/*
 * Steers the battle's main camera each frame so that a set of units stays in view. It rotates the
 * camera, measures the units' collider bounds in its local space, and picks a look-at point and a
 * vertical field of view, either from those bounds or from the close-up and free-move settings. It
 * then places the camera so its forward ray passes through that point. Position and field of view
 * are smoothed unless moveNow asks for a jump, and the sub-cameras copy the field of view. The
 * tracked units are either all units in the context, or a main target with optional sub-targets
 * given to SetTargetUnit.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class BattleCamera : BattleBehaviour
{
    public float positionSmoothTime = 0.1f;
    public float zoomSmoothTime = 0.1f;
    public float rotationSmoothTime = 0.1f;
    public float rotationDirectAngle = 1;
    public float zoomMin = 30;
    public float zoomMax = 50;
    [Range(0, 1)]
    public float groundLineHeight = 0.25f;
    public float angle = 10.0f;
    public float adjustAngle = 10.0f;
    public float closeUpZoom = 20.0f;
    [Range(0, 1)]
    public float closeUpCenterRate = 0.5f;
    public Camera[] subCameras;
    public Animation stageFilterAnimation;
    public Animation bossAppearFilterAnimation;
    public bool moveNow = false;
    public Rect viewRect;
    public bool adjustRotation = false;
    public bool closeUp = false;
    public bool forcedRotation = false;
    public Vector3 forcedEulerAngles = Vector3.zero;
    public bool shakeEffect = false;
    public Vector3 shakeMagnitude = Vector3.one;
    public bool fixedCamera = false;

    public bool enableFreeMove = false;
    public Vector3 freeMovePosition = Vector3.zero;

    private float _zoomVelocity = 0.0f;
    private Vector3 _positionVelocity = Vector3.zero;
    private Vector3 _noEffectPosition = Vector3.zero;
    private BattleUnitBase _mainTargetUnit = null;
    private BattleUnitBase[] _targetUnits = null;

    protected override void OnInit()
    {
        enabled = true;
        bossAppearFilterAnimation.gameObject.SetActive(false);
    }

    void Start()
    {
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.right);
        moveNow = true;
        FollowSubCameras();
    }

    void Update()
    {
        // Frames with no elapsed time, such as while the time scale is 0, leave the camera
        // untouched.
        if (Time.deltaTime == 0.0f)
        {
            return;
        }
        // A fixed camera keeps its last smoothed position and only applies shake.
        if (fixedCamera == true)
        {
            transform.position = ApplyShakeEffect(_noEffectPosition);
            return;
        }
        Reposition();
        FollowSubCameras();
    }

    public void SetTargetUnit(BattleUnitBase mainTarget)
    {
        SetTargetUnit(mainTarget, null);
    }

    public void SetTargetUnit(BattleUnitBase mainTarget, BattleUnitBase[] subTargets)
    {
        _mainTargetUnit = mainTarget;
        if (subTargets == null)
        {
            // Index 0 is always the main target; any sub-targets follow in their given order.
            _targetUnits = new BattleUnitBase[] { mainTarget };
        }
        else
        {
            _targetUnits = new BattleUnitBase[subTargets.Length+1];
            _targetUnits[0] = mainTarget;
            Array.Copy(subTargets, 0, _targetUnits, 1, subTargets.Length);
        }
    }

    public void UnsetTargetUnit(BattleUnitBase mainTarget)
    {
        // Only the unit currently set as main target can clear the targets, which returns the
        // camera to tracking all units.
        if (_mainTargetUnit == mainTarget)
        {
            _mainTargetUnit = null;
            _targetUnits = null;
        }
    }

    public float GetViewWidth(Vector3 position)
    {
        return GetViewWidth(position, camera.fieldOfView);
    }

    public float GetMaxZoomViewWidth(Vector3 position)
    {
        return GetViewWidth(position, zoomMax);
    }

    private float GetViewWidth(Vector3 position, float zoom)
    {
        return GetViewHeight(position, zoom) * camera.aspect;
    }

    public float GetViewHeight(Vector3 position)
    {
        return GetViewHeight(position, camera.fieldOfView);
    }

    public float GetMaxZoomViewHeight(Vector3 position)
    {
        return GetViewHeight(position, zoomMax);
    }

    private float GetViewHeight(Vector3 position, float zoom)
    {
        Vector3 localPosition = transform.InverseTransformPoint(position);
        // View height at the point's depth is 2 * depth * tan(fov / 2); e.g. depth 10 and fov
        // 53.13 degrees give about 10.
        return 2.0f * localPosition.z * Mathf.Tan(zoom * 0.5f * Mathf.Deg2Rad);
    }

    private void Reposition()
    {
        ApplyRotation();

        // min collects the largest upper edges and max the smallest lower edges, in camera-local
        // space where z is depth, so size = min - max is the extent of all targets.
        Vector3 min = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        Vector3 max = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 averageCenter = Vector3.zero;
        IEnumerable<BattleUnitBase> targetUnits;
        if (_mainTargetUnit == null)
        {
            targetUnits = context.all;
        }
        else
        {
            targetUnits = _targetUnits;
        }
        int count = 0;
        foreach (BattleUnitBase targetUnit in targetUnits)
        {
            // Null entries are skipped; if none remain, the camera keeps its current state.
            if (targetUnit == null)
            {
                continue;
            }
            Vector3 localPosition = transform.InverseTransformPoint(targetUnit.transform.position);
            BoxCollider2D collider = targetUnit.boxCollider2D;
            min.x = Mathf.Max(min.x, localPosition.x + collider.center.x + collider.size.x / 2.0f);
            min.y = Mathf.Max(min.y, localPosition.y + collider.center.y + collider.size.y / 2.0f);
            min.z = Mathf.Max(min.z, localPosition.z);
            max.x = Mathf.Min(max.x, localPosition.x + collider.center.x - collider.size.x / 2.0f);
            max.y = Mathf.Min(max.y, localPosition.y + collider.center.y - collider.size.y / 2.0f);
            max.z = Mathf.Min(max.z, localPosition.z);
            averageCenter += localPosition + (Vector3)collider.center;
            ++count;
        }
        if (count == 0)
        {
            return;
        }
        Vector3 size = min - max;
        Vector3 center;
        float zoom;
        // Free move and close-up use the fixed close-up zoom; otherwise the zoom is the field of
        // view that fits the whole box.
        if (enableFreeMove == true)
        {
            center = transform.InverseTransformPoint(freeMovePosition);
            zoom = closeUpZoom;
        }
        else if (closeUp == true)
        {
            center = CalculateZoomUpCenter();
            zoom = closeUpZoom;
        }
        else
        {
            center = (min + max) / 2.0f;
            zoom = CalculateZoom(size, center);
        }
        Vector3 lookAtLocal;
        // A box that needs more than zoomMax cannot fit, so the zoom is capped. The view then
        // centers on the average target center (all units) or on the main target, with the
        // ground-line adjustment still applied.
        if (zoom > zoomMax)
        {
            zoom = zoomMax;
            if (_mainTargetUnit == null)
            {
                lookAtLocal = averageCenter / context.all.Count;
            }
            else
            {
                Vector3 localPosition = transform.InverseTransformPoint(_mainTargetUnit.transform.position);
                BoxCollider2D collider = _mainTargetUnit.boxCollider2D;
                lookAtLocal = localPosition + (Vector3)collider.center;
            }
            lookAtLocal = AdjustGroundLine(lookAtLocal, size, zoom, false);
        }
        else
        {
            lookAtLocal = AdjustGroundLine(center, size, zoom, true);
        }
        ApplyParameters(lookAtLocal, zoom);
    }

    private void ApplyRotation()
    {
        Quaternion rotation;
        if (forcedRotation == true)
        {
            rotation = Quaternion.Euler(forcedEulerAngles);
        }
        else if (adjustRotation == true)
        {
            // The pitch moves from angle at zoomMin to adjustAngle at zoomMax. For example, with
            // zoom 30 to 50, angle 10, adjustAngle 20 and a field of view of 40, p is 0.5 and the
            // pitch is 15.
            float currentZoom = Mathf.Max(camera.fieldOfView, zoomMin);
            float p = (zoomMax - currentZoom) / (zoomMax - zoomMin);
            float currentAngle = adjustAngle + (angle - adjustAngle) * p;
            rotation = Quaternion.Euler(new Vector3(currentAngle, 0.0f, 0.0f));
        }
        else
        {
            rotation = Quaternion.Euler(new Vector3(angle, 0.0f, 0.0f));
        }
        // Small remaining differences snap straight to the target rotation.
        if (moveNow == true || Quaternion.Angle(transform.rotation, rotation) < rotationDirectAngle)
        {
            transform.rotation = rotation;
        }
        else
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime / rotationSmoothTime);
            // While the rotation is still turning, moveNow makes ApplyParameters jump the position
            // and field of view in this same frame instead of smoothing them.
            moveNow = true;
        }
    }

    private Vector3 CalculateZoomUpCenter()
    {
        // Uses the main target and _targetUnits, so close-up needs SetTargetUnit to have been
        // called.
        Vector3 mainLocalPosition = transform.InverseTransformPoint(_mainTargetUnit.center);
        float distance = 0.0f;
        Vector3 maxDistantLocalPosition = mainLocalPosition;
        foreach (BattleUnitBase globalUnit in _targetUnits)
        {
            if (globalUnit == _mainTargetUnit)
            {
                continue;
            }
            Vector3 localPosition = transform.InverseTransformPoint(globalUnit.center);
            float d = (mainLocalPosition - localPosition).sqrMagnitude;
            if (distance < d)
            {
                distance = d;
                maxDistantLocalPosition = localPosition;
            }
        }
        // closeUpCenterRate picks a point on the line toward the farthest target: 0 centers the
        // main target and 0.5 the midpoint. With no other targets, the main target's center is
        // returned.
        return mainLocalPosition + (maxDistantLocalPosition - mainLocalPosition) * closeUpCenterRate;
    }

    private float CalculateZoom(Vector3 size, Vector3 center)
    {
        // Each term is the half-angle from the forward axis to the box edge at the box's depth.
        // The horizontal one is divided by the aspect to match the vertical field of view, and the
        // larger one is doubled, with zoomMin as the floor. For example, height 10, viewRect
        // height 1 and depth 10 give atan(0.5), about 26.57 degrees, so a zoom of about 53.1.
        float aHAngle = Vector3.Angle(Vector3.forward, new Vector3(size.x / viewRect.width / 2.0f / camera.aspect, 0.0f, center.z));
        float aVAngle = Vector3.Angle(Vector3.forward, new Vector3(0.0f, size.y / viewRect.height / 2.0f, center.z));
        return Mathf.Max(zoomMin, Mathf.Max(aHAngle, aVAngle) * 2);
    }

    private void ApplyParameters(Vector3 lookAtLocal, float zoom)
    {
        lookAtLocal = transform.TransformPoint(lookAtLocal);
        Vector3 eulerAngle = transform.eulerAngles;
        // Puts the camera on the z = 0 plane, offset so its pitch and yaw aim at the look-at
        // point. For example, a pitch of 10 and a point at (0, 0, 50) give y of about 50 * tan
        // 10°, roughly 8.8.
        Vector3 position = new Vector3(lookAtLocal.x - Mathf.Tan(eulerAngle.y * Mathf.Deg2Rad) * lookAtLocal.z, lookAtLocal.y + Mathf.Tan(eulerAngle.x * Mathf.Deg2Rad) * lookAtLocal.z, 0.0f);
        if (moveNow == true)
        {
            _noEffectPosition = position;
            transform.position = position;
            camera.fieldOfView = zoom;
            _positionVelocity = Vector3.zero;
            _zoomVelocity = 0.0f;
            moveNow = false;
        }
        else
        {
            // A NaN smoothed position is replaced by the target so SmoothDamp does not keep
            // returning NaN.
            if (double.IsNaN(_noEffectPosition.x) == true || double.IsNaN(_noEffectPosition.y) == true || double.IsNaN(_noEffectPosition.z) == true)
            {
                _noEffectPosition = position;
            }
            // Smoothing works on _noEffectPosition, so shake offsets never feed back into the next
            // frame's position.
            _noEffectPosition = Vector3.SmoothDamp(_noEffectPosition, position, ref _positionVelocity, positionSmoothTime);
            transform.position = ApplyShakeEffect(_noEffectPosition);
            camera.fieldOfView = Mathf.SmoothDamp(camera.fieldOfView, zoom, ref _zoomVelocity, zoomSmoothTime);
        }
    }

    private Vector3 ApplyShakeEffect(Vector3 origin)
    {
        if (shakeEffect == false)
        {
            return origin;
        }
        // Each axis gets its own random offset within plus or minus shakeMagnitude, drawn anew
        // every frame.
        return new Vector3(origin.x + UnityEngine.Random.Range(-shakeMagnitude.x, shakeMagnitude.x),
            origin.y + UnityEngine.Random.Range(-shakeMagnitude.y, shakeMagnitude.y),
            origin.z + UnityEngine.Random.Range(-shakeMagnitude.z, shakeMagnitude.z));
    }

    private void FollowSubCameras()
    {
        foreach (Camera subCamera in subCameras)
        {
            subCamera.fieldOfView = camera.fieldOfView;
        }
    }

    private Vector3 AdjustGroundLine(Vector3 center, Vector3 size, float zoom, bool isConcludedAll)
    {
        Vector3 groundLinePos = transform.InverseTransformPoint(context.stage.groundLinePosition);
        float h = groundLinePos.z * Mathf.Tan(zoom * 0.5f * Mathf.Deg2Rad);
        // h is half the view height at the ground line's depth. The aim is to keep the ground line
        // groundLineHeight of the view height above the bottom edge; e.g. 0.25 with h = 10 puts it
        // 5 below center. If the ground line sits higher than that, the center moves up by the
        // difference; it is never moved down.
        float diff = groundLinePos.y - (center.y - h + groundLineHeight * 2 * h);
        if (diff > 0.0f)
        {
            center.y += diff;
        }
        return center;
    }
}
