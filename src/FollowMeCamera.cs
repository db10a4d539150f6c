/*
 * Moves a target camera onto this object's pose and field of view, keeps it there, and then
 * returns it to where it started. OnEnable records the camera's original pose and field of view
 * and enters Starting, which blends toward this object over transitionTime. Running then copies
 * this object every frame until Finish sets the flag; Finishing blends back to the recorded
 * original and deactivates this object. Reactivating it records a fresh original, so each cycle
 * returns the camera to where it was at that cycle's start.
 */
using UnityEngine;

public class FollowMeCamera : MonoBehaviour 
{
    public Camera targetCamera;
    public float fieldOfView;

    public float transitionTime;
    public bool finish;

    public State state;
    public Transform targetTransform;

    public Vector3 originalPosition;
    public Quaternion originalRotation;
    public float originalFieldOfView;

    public float transitionStartTime;

    public Vector3 transitionFromPosition;

    public Quaternion transitionFromRotation;

    public float transitionFromFieldOfView;

    public enum State
    {
        Starting,
        Running,
        Finishing
    }

    private void OnEnable() 
    {
        // targetCamera must be assigned before the object is enabled, since its transform and
        // field of view are read here.
        targetTransform = targetCamera.transform;
        originalPosition = targetTransform.position;
        originalRotation = targetTransform.rotation;
        originalFieldOfView = targetCamera.fieldOfView;

        transitionStartTime = Time.time;
        transitionFromPosition = originalPosition;
        transitionFromRotation = originalRotation;
        transitionFromFieldOfView = originalFieldOfView;

        state = State.Starting;
    }

    private void Update() 
    {
        if(state == State.Running)
        {
            ApplyNow();

            // finish is cleared once finishing begins, so a re-enable follows until Finish is
            // called again.
            if(finish)
            {
                finish = false;
                transitionStartTime = Time.time;
                // Taken after ApplyNow in the same frame, so the camera starts the blend back from
                // exactly where this object is.
                transitionFromPosition = transform.position;
                transitionFromRotation = transform.rotation;
                transitionFromFieldOfView = fieldOfView;

                state = State.Finishing;
            }
        }
        else
        {
            float delta = Time.time - transitionStartTime;

            // Elapsed time is compared against transitionTime; past it, the camera snaps to this
            // object's values and the state moves on.
            if(delta > transitionTime)
            {
                ApplyNow();

                if(state == State.Starting)
                {
                    state = State.Running;
                }
                else
                {
                    // The blend back has ended, and turning the object off lets the next
                    // activation run OnEnable and record a new original.
                    gameObject.SetActive(false);
                }
            }
            else
            {
                // Starting aims at this object's current pose, which is read every frame and so
                // can move, while Finishing aims at the fixed original. With transitionTime 0.5
                // and 0.25 s elapsed, t is 0.5 and the camera sits halfway.
                Vector3 targetPosition = state == State.Starting ? transform.position : originalPosition;
                targetTransform.position = Vector3.Lerp(transitionFromPosition, targetPosition, delta / transitionTime);

                Quaternion targetRotation = state == State.Starting ? transform.rotation : originalRotation;
                targetTransform.rotation = Quaternion.Lerp(transitionFromRotation, targetRotation, delta / transitionTime);

                float targetFieldOfView = state == State.Starting ? fieldOfView : originalFieldOfView;
                // Field of view is blended with LerpAngle, while position and rotation use Lerp.
                targetCamera.fieldOfView = Mathf.LerpAngle(transitionFromFieldOfView, targetFieldOfView, delta / transitionTime);
            }
        }
    }

    private void ApplyNow()
    {
        targetTransform.position = transform.position;
        targetTransform.rotation = transform.rotation;
        targetCamera.fieldOfView = fieldOfView;
    }

    public void Finish()
    {
        finish = true;
    }
}
