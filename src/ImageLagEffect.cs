/*
 * Leaves a fading trail of sprite copies behind a moving sprite. Update watches the emit flag for
 * edges, and while it is on, emits copies either per second of time or per unit of distance
 * travelled, each starting at the current position with the sprite's last-frame velocity.
 * LateUpdate moves every copy by that velocity scaled by inheritVelocity, colors it from the
 * gradient by age, and returns it to a pool once its lifetime ends. Copies live under a root
 * created beside this object, so moving this transform does not drag them along.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ImageLagEffect : MonoBehaviour 
{
    public bool emit;
    public EmissionType emissionType;
    public float emissionRate;
    public float lifetime;
    public Gradient color;
    public float inheritVelocity;

    private bool _lastFlag = false;
    private float _startTime;
    private int _emissionCount;
    private float _distance;
    private Vector3 _lastPosition;
    private Vector3 _lastDeltaPosition;

    private SpriteRenderer _spriteRenderer;
    private GameObject _cloneSpritesRoot;

    private class ImageLagData 
    {
        public GameObject obj;
        public SpriteRenderer spriteRenderer;
        public float birthTime;
        public Vector3 velocity;
        public Vector3 position;
    }

    /// <summary>
    /// Pool of inactive copies; entries move between the pool and the live set and are never
    /// destroyed here.
    /// </summary>
    private Queue<ImageLagData> _cachedObject = new Queue<ImageLagData>();
    private HashSet<ImageLagData> _sprites = new HashSet<ImageLagData>();
    private HashSet<ImageLagData> _deleteSprites = new HashSet<ImageLagData>();

    public enum EmissionType
    {
        Time,
        Distance,
    }

    private void Start()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();

        // The root is placed under the parent, so the object must have a parent when Start runs.
        _cloneSpritesRoot = GameObjectUtility.AddChild("Image Lag Root", transform.parent.gameObject);
    }

    private void Update() 
    {
        // Compares with the previous frame's value so that OnStart runs once, on the frame emit
        // turns on.
        if(_lastFlag != emit)
        {
            if(emit)
            {
                OnStart();
            }
            else
            {
                OnFinish();
            }
        }

        _lastFlag = emit;

        if (!emit) {
            return;
        }

        // Skipping zero-time frames keeps CreateSprite from dividing the displacement by zero when
        // it computes velocity.
        if (Time.deltaTime == 0) {
            return;
        }

        if(!_spriteRenderer.enabled)
        {
            return;
        }

        Emit();
    }

    private void LateUpdate() 
    {
        OnUpdateImageLag();
    }

    private void OnStart()
    {
        _startTime = Time.time;
        _emissionCount = 0;
        _lastPosition = transform.position;

        // Only distance mode keeps a running distance; time mode measures from _startTime.
        if(emissionType != EmissionType.Distance)
        {
            return;
        }

        _distance = 0;
    }

    private void OnFinish()
    {   
    }

    /// <summary>
    /// Every live copy is hidden and pooled, so re-enabling starts with an empty trail.
    /// </summary>
    private void OnDisable() 
    {
        foreach(var s in _sprites)
        {
            s.obj.SetActive(false);
            _cachedObject.Enqueue(s);
        }

        _sprites.Clear();
    }

    private void Emit()
    {
        _lastDeltaPosition = transform.position - _lastPosition;
        _lastPosition = transform.position;

        float progress;

        if(emissionType == EmissionType.Time)
        {
            progress = Time.time - _startTime;
        }
        else
        {
            _distance += _lastDeltaPosition.magnitude;

            progress = _distance;
        }

        // Emits as many copies as needed to catch up with progress times the rate; in time mode
        // with rate 20 after 0.12 s the target is 2.4, so the count climbs from 0 to 3 in one
        // call.
        while(_emissionCount < progress * emissionRate)
        {
            ++_emissionCount;
            CreateSprite();
        }
    }

    private void CreateSprite()
    {   
        ImageLagData data;

        if(_cachedObject.Count > 0)
        {
            data = _cachedObject.Dequeue();
            data.obj.SetActive(true);
        }
        else
        {
            data = new ImageLagData();

            data.obj = GameObjectUtility.AddChild("Image Lag", _cloneSpritesRoot);

            data.spriteRenderer = data.obj.AddComponent<SpriteRenderer>();
        }

        data.birthTime = Time.time;
        // Displacement over the last frame divided by that frame's time gives the velocity in
        // units per second.
        data.velocity = _lastDeltaPosition / Time.deltaTime;

        data.spriteRenderer.sprite = _spriteRenderer.sprite;
        // One below the source sprite's order, so each copy draws behind it.
        data.spriteRenderer.sortingOrder = _spriteRenderer.sortingOrder - 1;

        data.position = transform.position;
        // The world position is applied in LateUpdate of the same frame, which runs after this
        // Update.
        data.obj.transform.localPosition = Vector3.zero;

        _sprites.Add(data);
    }

    private void OnUpdateImageLag()
    {
        foreach (var data in _sprites) {
            // 生存時間を過ぎていたら削除
            float progress = (Time.time - data.birthTime) / lifetime;

            if (progress >= 1) {
                data.obj.SetActive(false);
                // Removal is deferred to the second loop, since changing the HashSet while
                // iterating over it throws an exception.
                _deleteSprites.Add(data);
                continue;
            }


            data.position += (data.velocity * Time.deltaTime) * inheritVelocity;
            data.obj.transform.position = data.position;
            data.spriteRenderer.color = color.Evaluate(progress);
        }

        foreach (var data in _deleteSprites)
        {
            _sprites.Remove(data);
            _cachedObject.Enqueue(data);
        }

        _deleteSprites.Clear();
    }
}
