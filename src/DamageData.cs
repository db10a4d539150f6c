/// <summary>
/// 1回の攻撃で与えるダメージ(被ダメージ・与ダメージ効果で書き換えられる)
/// </summary>
public class DamageData
{
	public int damage;
	public DamageTextType textType;
	/// <summary>固定ダメージ: 以降のダメージ効果を受けない</summary>
	public bool isForce;
}
