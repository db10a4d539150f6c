/*
 * Bullet attack range. Validity comes from the base trigger, and for Normal bullets each valid
 * unit also triggers the bullet's OnHit. Penetration bullets are never notified.
 */
using UnityEngine;

public class BulletRangeTrigger : AttackRangeTrigger
{
	public BulletType bulletType;
	private BattleBullet _bullet;

	/// <summary>
	/// Must be called before a Normal bullet is tested, since _bullet is used without a check.
	/// </summary>
	public void Init(BattleBullet bullet)
	{
		_bullet = bullet;
	}

	public override bool IsValid(BattleUnitBase unit)
	{
		var isValid = base.IsValid(unit);

		if (bulletType == BulletType.Normal)
		{
			if (isValid)
			{
				_bullet.OnHit ();
			}
		}

		return isValid;
	}

	protected override void OnEnable()
	{
		Clear();
	}

	public enum BulletType
	{
		Normal,
		Penetration
	}
}
