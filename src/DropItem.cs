/*
 * Moves a dropped item through three states, one step per frame. In Drop it flies with a velocity
 * that decays while its rigidbody still moves. In Wait it pauses for a configured delay once the
 * rigidbody settles. In Move gravity is turned off and it speeds up toward a target position that
 * a subclass supplies. Subclasses hook in through OnStart, ShouldDestroy, OnStartMoving,
 * GetTargetPosition and OnMoveAnotherWorld, and by default leaving for the other world destroys
 * the item.
 */
using UnityEngine;

[RequireComponent (typeof (Rigidbody2D))]
public class DropItem : BattleBehaviour {

	private Vector3 _velocity;

	public Vector3 velocity
	{
		set { _velocity = value; }
	}

	private DropItemSetting _setting;
	private AISetting _aiSetting;
	private float _delayFinishTime;

	private State _state;

	protected override void OnInit ()
	{
		_setting = context.setting.dropItem;
		_aiSetting = context.setting.AI;

		context.OnMoveAnotherWorld += OnMoveAnotherWorld;
		_state = State.Drop;
	}

	void Start ()
	{
		OnStart ();
	}

	protected virtual void OnStart ()
	{
	}

	void Update ()
	{
		if (ShouldDestroy ())
		{
			Destroy ();
			return;
		}
		switch (_state)
		{
		case State.Drop:
			Dropping ();
			break;
		case State.Wait:
			Waiting ();
			break;
		case State.Move:
			Moving ();
			break;
		}
	}

	protected virtual bool ShouldDestroy ()
	{
		return false;
	}

	private void Dropping ()
	{
		// Dropping lasts while the rigidbody's squared speed is above the AI velocity epsilon; the
		// item's own velocity is added on top of the physics movement. With a decrease rate of 2
		// and a deltaTime of 0.1, each frame takes away 20% of that velocity.
		if (rigidbody2D.velocity.sqrMagnitude > _aiSetting.velocityEpsilon)
		{
			// 徐々に飛ばないように減算させる
			_velocity -= _velocity * _setting.dropDecreaseVelocityRate * Time.deltaTime;
			transform.position += _velocity * Time.deltaTime;
		}
		else
		{
			_delayFinishTime = Time.time + _setting.delayTime;
			_state = State.Wait;
		}
	}

	private void Waiting ()
	{
		if (_delayFinishTime > Time.time)
		{
			return;
		}

		OnStartMoving ();

		// WaitをMoveに切り替える
		rigidbody2D.gravityScale = 0f;
		// With the velocity zeroed, Move starts from rest and its speed grows by moveAcceleration
		// per second.
		_velocity = Vector3.zero;
		_state = State.Move;
	}

	protected virtual void OnStartMoving ()
	{
	}

	private void Moving ()
	{
		Vector3 targetPosition = GetTargetPosition ();
		
		Vector3 delta = targetPosition - transform.position;
		
		// The speed only grows, and the direction is aimed at the target again each frame: with an
		// acceleration of 10 the item moves at 1 unit per second after 0.1 seconds of Move.
		float speed = (_velocity.magnitude + _setting.moveAcceleration * Time.deltaTime);
		_velocity = delta.normalized * speed;
		
		transform.position += _velocity * Time.deltaTime;
	}

	protected virtual Vector3 GetTargetPosition ()
	{
		// The base target is the world origin; subclasses override it.
		return Vector3.zero;
	}

	protected virtual void OnMoveAnotherWorld ()
	{
		Destroy ();
	}

	protected void Destroy ()
	{
		GameObject.Destroy (gameObject);
		// Unsubscribing stops the context from calling into an item that has been destroyed.
		context.OnMoveAnotherWorld -= OnMoveAnotherWorld;
	}

	private enum State
	{
		Drop,
		Wait,
		Move,
	}
}
