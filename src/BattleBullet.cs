/*
 * Drives the lifetime of a fired bullet. Init aligns its trigger and destroyer colliders, starts a
 * three-second deadline and subscribes to the context's world-switch events. Update destroys the
 * bullet on timeout, when it stops moving or when it drops below the ground line; after OnHit it
 * waits for the particles to finish instead. Destroy unsubscribes before removing the object.
 */
using UnityEngine;

public class BattleBullet : MonoBehaviour {
	public BulletRangeTrigger trigger;
	public BulletDestroyer        destroyer;

	public GameObject      bodyObject;
	public GameObject      particleObject;

	BattleContext    _battleContext;
	private const    float             destoryLimitTime = 3.0f;
	private float    _destoryTime;
	private bool     _isHit;
	private float    _groundHeight;

	public void Init(BattleContext battleContext) {
		this._battleContext                     = battleContext;
		// This is the identity rotation, so both child colliders are world-aligned whichever way
		// the bullet faces.
		var q                                   = Quaternion.LookRotation(Vector3.forward, Vector3.up);
		this.trigger.transform.rotation              = q;
		this.destroyer.transform.rotation = q;
		this.trigger.Init(this);
		this.destroyer.Init(this);
		this._destoryTime = Time.time + BattleBullet.destoryLimitTime;

		if (this.particleObject != null) {
			this.particleObject.SetActive(true);
		}

		this._battleContext.OnMoveAnotherWorld += this.OnMoveAnotherWorld;
		this._battleContext.OnComeBackAnoterWorld += this.OnComeBackAnoterWorld;

		this._groundHeight = this._battleContext.stage.groundLineHeight;
	}

	void Update() {
		if (this._isHit) {
			if (!this.IsFinishedParticles()) {
				return;
			}

			this.Destroy();
			return;
		}

		if (Time.time > this._destoryTime) {
			this.Destroy();
			return;
		}

		if (rigidbody.velocity.sqrMagnitude == 0.0f) {
			this.Destroy();
			return;
		}

		if (this.transform.position.y < this._groundHeight) {
			this.Destroy();
			return;
		}
	}

	public void Destroy() {
		this._battleContext.OnMoveAnotherWorld -= this.OnMoveAnotherWorld;
		this._battleContext.OnComeBackAnoterWorld -= this.OnComeBackAnoterWorld;
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Without particles the bullet goes at once; otherwise the body hides, physics freezes and
	/// both colliders stop, so no further hits happen while Update waits for the particles.
	/// </summary>
	public void OnHit() {
		if (this.particleObject == null) {
			this.Destroy();
			return;
		}

		if (this.bodyObject != null) {
			this.bodyObject.SetActive(false);
		}

		this._isHit = true;
		rigidbody.isKinematic = true;
		this.trigger.collider2D.enabled = false;
		this.destroyer.collider2D.enabled = false;
	}

	/// <summary>
	/// Turns the deadline into remaining seconds while hidden and back on return: a deadline of 10
	/// hidden at 8 stores 2, and returning at 15 gives 17.
	/// </summary>
	void OnMoveAnotherWorld() {
		this._destoryTime  -= Time.time;
		this.gameObject.SetActive(false);
	}

	void OnComeBackAnoterWorld() {
		this._destoryTime  += Time.time;
		this.gameObject.SetActive(true);
	}

	bool IsFinishedParticles() {
		return ParticleUtility.IsFinishedEmitParticles(particleObject.particleSystem);
	}
}
