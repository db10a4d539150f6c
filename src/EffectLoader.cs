/*
 * Instantiates an effect prefab for a battle unit under a new wrapper object named after the
 * prefab, placed from this object's local transform and the target's BoxCollider2D. The clone type
 * picks the target (the passed object, the unit, the surface effect camera or the attack target)
 * and whether the wrapper moves to the target's parent. The rotation type and the wrapper's facing
 * set its orientation. Auto-destroy effects get a component that removes the wrapper when done;
 * other effects are kept as a single instance that is destroyed on disable. Particle effects also
 * get a component that pauses them with the unit or the world, and enabling the component loads
 * the effect.
 */
using UnityEngine;

public class EffectLoader : BattleBehaviour {

	public GameObject effect;
	public EffectType effectType;
	public enum EffectType
	{
		Particle,
		Animation
	}
	
	public bool autoDestoryEffect;
	public bool applyTargetDirection;
	public bool syncPosition;
	
	public CloneType cloneType;
	public enum CloneType
	{
		Child,
		Sibiling,
		Camera,
		TargetChild,
		TargetSibiling,
	}
	
	public PivotType pivot;
	public enum PivotType
	{
		Origin,
		Bottom,
		Center,
	}
	
	public RotationType rotationType;
	public enum RotationType
	{
		Normal,
		Identity,
		IgnoreTargetRotation,
	}

	/// <summary>
	/// The unit set here is needed by DetermineTarget for the camera and attack-target types and as
	/// the fallback target.
	/// </summary>
	public void Init (BattleContext battleContext, BattleUnitBase unit)
	{
		Init (battleContext);
		_unit = unit;
	}

	private BattleUnitBase _unit;
	private GameObject _instance;
	private Transform _cloneTransform;
	
	void OnEnable ()
	{
		Load ();
	}
	
	void Update ()
	{
		// パーティクル描く順番を入れ替えても止まらないように小細工
		if (_cloneTransform == null || !syncPosition)
		{
			return;
		}
		_cloneTransform.localPosition = transform.localPosition;
	}
	
	void OnDisable ()
	{
		if (_instance == null)
		{
			return;
		}
		GameObject.Destroy (_instance);
		_instance = null;
		_cloneTransform = null;
	}

	public GameObject Load ()
	{
		return Load (null, this.pivot, null);
	}
	
	public GameObject Load (BattleUnitBase unit)
	{
		return Load (unit.gameObject, this.pivot, unit.parent);
	}
	
	public GameObject Load (BattleUnitBase unit, PivotType pivot)
	{
		return Load (unit.gameObject, pivot, unit.parent);
	}
	
	public GameObject Load (GameObject target)
	{
		return Load (target, this.pivot, null);
	}
	
	public GameObject Load (GameObject target, PivotType pivot, Transform parent)
	{		
		if (effect == null)
		{
			return null;
		}
		// A loader that does not auto-destroy keeps at most one live instance, and later Load
		// calls return null until OnDisable has destroyed it.
		if (autoDestoryEffect == false && _instance != null)
		{
			return null;
		}

		target = DetermineTarget (target);
		
		// The wrapper is made a child of the target and the prefab clone a child of the wrapper.
		GameObject parentChild = GameObjectUtility.AddChild (effect.name, target);
		Transform parentTransform = parentChild.transform;
		GameObject clone = GameObjectUtility.AddChild (parentChild, effect);
		Transform cloneTransform = clone.transform;

		// The Bottom and Center pivots read this collider, so the target needs a BoxCollider2D for
		// them; Origin does not use it.
		var collider = target.collider2D as BoxCollider2D;
		
		switch (pivot)
		{
		// 原点
		case PivotType.Origin :
			parentTransform.localPosition = transform.localPosition;
			break;
		// 足の裏
		case PivotType.Bottom :
			// With a collider center of (0,1) and a height of 2, the bottom pivot is (0,0), at the
			// feet.
			var position = collider.center;
			position.y -= (collider.size.y * 0.5f);
			parentTransform.localPosition = transform.localPosition + (Vector3)position;
			break;
		// 中心
		default :
			parentTransform.localPosition = transform.localPosition + (Vector3)collider.center;
			break;
		}
		parentTransform.localScale = transform.localScale;
		
		switch (rotationType)
		{
		case RotationType.Normal :
			cloneTransform.localRotation = transform.localRotation;
			break;
		case RotationType.Identity :
			cloneTransform.rotation = Quaternion.identity;
			break;
		case RotationType.IgnoreTargetRotation :
			// Multiplies by the inverse of the target's local rotation, taking the target's own
			// rotation out of this loader's rotation.
			cloneTransform.localRotation = Quaternion.Inverse (target.transform.localRotation) * transform.localRotation;
			break;
		}
		
		if (cloneType == CloneType.Sibiling || cloneType == CloneType.TargetSibiling)
		{
			// Sibling types move the wrapper to the given parent, or to the target's parent when
			// none is given; assigning Transform.parent keeps the world position set above.
			parentTransform.parent = (parent == null) ? target.transform.parent : parent;
		}
		
		if (applyTargetDirection)
		{
			// When the wrapper ends up with a negative world x scale, it is turned 180° about the
			// target's up axis and its x and z local scale are negated.
			if (parentTransform.lossyScale.x < 0)
			{
				parentTransform.Rotate (target.transform.up, 180f, Space.World);
				parentTransform.localScale = Vector3.Scale (parentTransform.localScale, new Vector3 (-1f, 1f, -1f));
			}
		}
		
		if (autoDestoryEffect)
		{
			AttachAutoDestroy (clone, parentChild);
		}
		else
		{
			// _cloneTransform holds the wrapper's transform, which Update moves, not the clone's.
			_instance = parentChild;
			_cloneTransform = parentTransform;
		}
		
		AttachPauseParticle (clone, target);
		
		return clone;
	}

	private GameObject DetermineTarget (GameObject target)
	{
		switch (cloneType)
		{
		case CloneType.Camera:
			target = _unit.battleContext.surfaceEffectCamera;
			break;
		case CloneType.TargetChild:
		case CloneType.TargetSibiling:
			target = _unit.unitContext.parameter.attackTarget.gameObject;
			break;
		}

		// Child and sibling types fall back to the unit itself when no target is passed; the
		// camera and attack-target types ignore the passed target and fall back to the unit only
		// if their own lookup gives null.
		if (target == null)
		{
			target = _unit.gameObject;
		}

		return target;
	}

	private void AttachAutoDestroy (GameObject clone, GameObject root)
	{
		if (effectType == EffectType.Particle)
		{
			clone.AddComponent<AutoDestoryParticle> ().target = root;
		}
		else
		{
			clone.AddComponent<AutoDestoryAnimation> ().target = root;
		}
	}

	private void AttachPauseParticle (GameObject clone, GameObject target)
	{
		if (effectType != EffectType.Particle)
		{
			return;
		}
		
		// Child particles on a unit pause with that unit; all other particles pause with the
		// world.
		if (cloneType == CloneType.Child || cloneType == CloneType.TargetChild)
		{
			BattleUnitBase unit = target.GetComponent<BattleUnitBase> ();
			if (unit != null)
			{
				clone.AddComponent<PauseUnitParticle> ().Init (unit);
				return;
			}
		}
		
		clone.AddComponent<PauseWorldParticle> ().Init (context);
	}
	
	// エフェクトを直接発動させない時
	public void PrepareApply ()
	{
		// Deactivating runs OnDisable, which destroys any kept instance, and with the component
		// enabled the next SetActive(true) runs OnEnable and so Load.
		gameObject.SetActive (false);
		enabled = true;
	}
}
