/*
 * Copies this object's camera settings onto the assigned BattleCamera every frame, so an animation
 * can drive shake, close-up, forced rotation, free movement and fixing. OnDisable turns each of
 * those camera flags off again. mainCamera must be assigned before the first Update or disable.
 */
using UnityEngine;

public class CameraEffect : MonoBehaviour
{
    public bool enableShakeEffect;
    public bool moveNow;
    public bool enableCloseUp;
    public float closeUpZoom = 20f;
    [Range(0f, 1f)]
    public float closeUpCenterRate = 0.5f;
    public bool enableForcedRotation;
    public Vector3 forcedEulerAngles = new Vector3();
    public bool fiexdCamera = false;
    public bool enableFreeMove;
    public bool freeMoveIgnoreSelfEffect;
    public Transform freeMovePosition;
    
    private BattleCamera _mainCamera;
    private Vector3 _startPosition;
    public BattleCamera mainCamera
    {
        set { _mainCamera = value; }
    }

    void OnEnable()
    {
        // Free-move targets under freeMoveIgnoreSelfEffect are measured from this position, which
        // is retaken each time the object is enabled.
        _startPosition = transform.position;

    }

    void OnDisable()
    {
        _mainCamera.shakeEffect = false;
        _mainCamera.moveNow = false;
        _mainCamera.closeUp = false;
        _mainCamera.forcedRotation = false;
        _mainCamera.enableFreeMove = false;
        _mainCamera.fixedCamera = false;
    }

    void Update()
    {
        _mainCamera.shakeEffect = enableShakeEffect;
        _mainCamera.moveNow = moveNow;

        if (enableCloseUp)
        {
            _mainCamera.closeUp = true;
            _mainCamera.closeUpZoom = closeUpZoom;
            _mainCamera.closeUpCenterRate = closeUpCenterRate;
        } else{
            _mainCamera.closeUp = false;
        }

        if (enableForcedRotation)
        {
            _mainCamera.forcedRotation = true;
            Vector3 angle = forcedEulerAngles;
            // A mirrored object flips the yaw, so a forced y of 30 becomes -30 when the lossy x
            // scale is zero or negative.
            if (transform.lossyScale.x <= 0)
            {
                angle.y *= -1;
            }
            _mainCamera.forcedEulerAngles = angle;
        }
        else
        {
            _mainCamera.forcedRotation = false;
        }

        if (enableFreeMove)
        {
            _mainCamera.enableFreeMove = true;
            _mainCamera.closeUpZoom = closeUpZoom;

            // Only the target's local offset is added to the enable-time position, so moving this
            // object after enabling does not shift the camera target.
            if (freeMoveIgnoreSelfEffect)
            {
                _mainCamera.freeMovePosition = _startPosition + freeMovePosition.localPosition;
            }
            else
            {
                _mainCamera.freeMovePosition = freeMovePosition.position;
            }
        }
        else
        {
            _mainCamera.enableFreeMove = false;
        }

        _mainCamera.fixedCamera = fiexdCamera;
    }

    public void PrepareApply()
    {
        gameObject.SetActive(false);
        this.enabled = true;
    }
}
