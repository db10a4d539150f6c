/*
 * Destroys its bullet on any 2D collision, without waiting for hit particles.
 */
using UnityEngine;

public class BulletDestroyer : MonoBehaviour {
	
	BattleBullet _bullet;
	public void Init(BattleBullet bullet) {
		this._bullet = bullet;
	}
	
	void OnCollisionEnter2D() {
		this._bullet.Destroy();
	}
}
