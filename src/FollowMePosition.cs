/*
 * Position-only counterpart of the camera follower. OnEnable records the target's position and
 * enters Starting, which blends the target toward this object over transitionTime. Running then
 * copies this object's position each frame until Finish is called, and Finishing blends the target
 * back to the recorded start and deactivates this object.
 */
using UnityEngine;

public class FollowMePosition : MonoBehaviour 
{
    public Transform targetTransform;

    public float transitionTime;
    public bool finish;

    public State state;

    public Vector3 originalPosition;

    public float transitionStartTime;

    public Vector3 transitionFrom;

     public enum State
    {
        Starting,
        Running,
        Finishing
    }

    private void OnEnable() 
    {
        // targetTransform must be set before enabling; its position at that moment becomes the
        // point the Finishing state returns to.
        originalPosition = targetTransform.position;
        transitionStartTime = Time.time;
        transitionFrom = originalPosition;
        finish = false;

        state = State.Starting;
    }

    private void Update() 
    {
        if(state == State.Running)
        {
            targetTransform.position = transform.position;

            // finish is cleared in OnEnable, so each cycle follows until Finish is called again.
            if(finish)
            {
                transitionStartTime = Time.time;
                // Running copied this position onto the target in the same frame, so the blend
                // back starts from where the target already is.
                transitionFrom = transform.position;

                state = State.Finishing;
            }
        }
        else
        {
            float delta = Time.time - transitionStartTime;

            if(delta > transitionTime)
            {
                targetTransform.position = transform.position;

                if(state == State.Starting)
                {
                    state = State.Running;
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
            else
            {
                // With transitionTime 1 and 0.3 s elapsed, the target is 30% of the way from
                // transitionFrom to the goal.
                Vector3 targetPosition = state == State.Starting ? transform.position : originalPosition;
                targetTransform.position = Vector3.Lerp(transitionFrom, targetPosition, delta / transitionTime);
            }
        }
    }

    public void Finish()
    {
        finish = true;
    }
}
