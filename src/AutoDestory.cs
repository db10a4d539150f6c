/*
 * Base component that raises OnDestoryObject when its object is destroyed, plus three subclasses
 * that destroy an object on their own trigger. The animation and particle variants destroy target,
 * or their own object when target is null, once playback ends. The duration variant waits duration
 * seconds from Start, notifies on the first frame past that time and destroys itself on the next
 * frame.
 */
using System;
using UnityEngine;

public class AutoDestory : MonoBehaviour {

    public event Action OnDestoryObject;

    private void OnDestroy()
    {
        if(OnDestoryObject == null)
        {
            return;
        }

        OnDestoryObject();
    }

    protected void NoticeOnDestroy()
    {
        if(OnDestoryObject == null)
        {
            return;
        }

        OnDestoryObject();
        // Clearing the event after raising it leaves it null for the OnDestroy that follows, so
        // subscribers are notified once rather than twice.
        OnDestoryObject = null;
    }
}

public class AutoDestoryAnimation : AutoDestory
{
    public GameObject target;

    private void Update()
    {
        if(animation != null && animation.isPlaying)
        {
            return;
        }

        Destroy(target == null ? gameObject : target);
    }
}

public class AutoDestoryDuration : AutoDestory
{
    public float duration;

    private float _destoryTime;
    private bool _nextDestory = false;

    private void Start()
    {
        _destoryTime = Time.time + duration;
    }

    private void Update()
    {
        if (_destoryTime > Time.time)
        {
            return;
        }

        if (_nextDestory)
        {
            Destroy(gameObject);
        }
        else
        {
            // Listeners hear the notice one frame before the object is actually destroyed.
            NoticeOnDestroy();
            _nextDestory = true;
        }
        
    }
}

public class AutoDestoryParticle : AutoDestory
{
    public GameObject target;

    private void Update()
    {
        if(particleSystem.IsAlive())
        {
            return;
        }

        Destroy(target == null ? gameObject : target);
    }
}
