/*
 * Shows floating damage numbers or texts for one owner, taking pooled entries from the battle's
 * DamageTextFactory. Add dims the entries already shown, fills a new one with text, color, an
 * optional sprite and a random offset, then keeps the list sorted by movement start. Update
 * evaluates the factory's offset, alpha and scale curves for every entry, hands entries back to
 * the pool once every curve has ended, and stacks the rest upward. When its pool runs out, the
 * factory can take an entry back from this list through OnRecycleEntry.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageText : BattleBehaviour {
	
	// Private member data
	DamageTextFactory _factory;     // ダメージ表示のリソース
	List<DamageTextEntry> _list = new List<DamageTextEntry>();      // ダメージ表示で使用しているエントリ
	
	/// <summary>
	/// Sorts by movementStart (time plus stay), earliest first.
	/// </summary>
	static int Comparison(DamageTextEntry a, DamageTextEntry b) {
		if(a.movementStart < b.movementStart) return -1;
		if(a.movementStart > b.movementStart) return 1;
		return 0;
	}
	
	protected override void OnInit()
	{
		_factory = context.damageTextFactory;
	}

	// Public property
	public bool isVisible
	{
		get
		{ 
			return _list.Count != 0;
		}
	}
	
	// Public method
	public void Add(object obj, Color c, string spriteName, float stayDuration, float textScale)
	{
		if (!enabled)
		{
			return;
		}
		float time = Time.realtimeSinceStartup;
		bool isNumeric = false;
		float num = 0f;
		// Only boxed float and int count as numbers; any other object, double included, is shown
		// through its ToString.
		if (obj is float)
		{
			isNumeric = true;
			num = (float)obj;
		}
		else if (obj is int)
		{
			isNumeric = true;
			num = (int)obj;
		}
		// 表示されているcountのアルファ値を減らす
		for(int i = 0, length = _list.Count; i < length; i++) {
			// The value is assigned, not multiplied, so every older entry shows at alphaReduction
			// times the curve alpha (a fifth with the default 0.2), however many entries are added
			// after it.
			_list[i].alphaScale = _factory.alphaReduction;
		}
		
		// エントリを取得してリストに追加
		DamageTextEntry entry = _factory.GetEntry();
		_list.Add(entry);
		
		Vector3 pos = Vector3.zero;
		if (_list.Count > 0)
		{
			pos.x = UnityEngine.Random.Range (-_factory.positionRandomRange.x, _factory.positionRandomRange.x);
			pos.y = UnityEngine.Random.Range (-_factory.positionRandomRange.y, _factory.positionRandomRange.y);
			pos.z = UnityEngine.Random.Range (-_factory.positionRandomRange.z, _factory.positionRandomRange.z);
		}
		
		entry.root.transform.parent = transform;
		entry.root.transform.localRotation = Quaternion.identity;
		entry.parent = transform;
		entry.owner = this;
		// 色と座標を設定し、アニメーションを初期化
		entry.position = pos;
		entry.time = time;
		entry.stay = stayDuration;
		entry.label.color = c;
		entry.textScale = textScale;
		entry.val = num;
		
		// スプライト情報を取得
		UISpriteData sd = null;
		if (!string.IsNullOrEmpty (spriteName))
		{
			sd = _factory.atlas.GetSprite (spriteName);
		}
		// スプライトがある
		if (sd != null)
		{
			// The sprite is drawn at twice its size in the atlas.
			entry.sprite.width = sd.width * 2;
			entry.sprite.height = sd.height * 2;
			entry.sprite.spriteName = spriteName;
			
			// Centers the label and sprite as one row: with a label width of 60 and a sprite width
			// of 40, horiSum is 50, the label center is at +20 (spanning -10 to 50) and the sprite
			// center at -30 (spanning -50 to -10), so the sprite sits just left of the label.
			float horiSum = (entry.label.width + entry.sprite.width) * 0.5f;
			entry.label.cachedTransform.localPosition = new Vector3 (horiSum - entry.label.width * 0.5f, 0f, 0f);
			entry.sprite.cachedTransform.localPosition = new Vector3 (-(horiSum - entry.sprite.width * 0.5f), 0f, 0f);
			
			entry.invisibleSprite.Visible ();
		}
		else
		{
			entry.label.cachedTransform.localPosition = Vector3.zero;
			
			entry.invisibleSprite.Invisible ();
		}
		
		// num か str か
		if (isNumeric)
		{
			// Negative values keep their own minus sign; zero and positive ones get a plus, so
			// 12.6 shows "+13" and -3.2 shows "-3".
			entry.label.text = (num < 0 ? Mathf.RoundToInt (entry.val).ToString () : "+" + Mathf.RoundToInt (entry.val));
		}
		else
		{
			entry.label.text = obj.ToString ();
		}
		
		// 並び順をソート
		_list.Sort (Comparison);
	}
	
	// 全部削除
	public void DeleteAllEntry()
	{
		// Deletes from the end so that each removal leaves the indices still to visit unchanged.
		int index = _list.Count;
		while(index > 0) {
			Delete (_list[--index]);
		}
	}
	
	// Update is called once per frame
	void Update() {
		// 判定絵反転.以上が無いように。
		if(transform.lossyScale.x < 0) {
			Vector3 scale = transform.localScale;
			scale.x *= -1f;
			transform.localScale = scale;
		}
		
		// Clearing the world z rotation keeps the text upright whatever the parent's roll.
		Vector3 euler = transform.rotation.eulerAngles;
		euler.z = 0;
		transform.rotation = Quaternion.Euler(euler);

		float time = Time.realtimeSinceStartup;
		Keyframe[] offsetKeys = _factory.offsetCurve.keys;
		Keyframe[] alphaKeys = _factory.alphaCurve.keys;
		Keyframe[] scaleKeys = _factory.scaleCurve.keys;
		// 消滅するまでの時間
		// 点滅はされないので、最後の時間。
		float offsetTime = offsetKeys[offsetKeys.Length - 1].time;
		float alphaTime = alphaKeys[alphaKeys.Length - 1].time;
		float scaleTime = scaleKeys[scaleKeys.Length - 1].time;
		float deleteTime = Mathf.Max (scaleTime, Mathf.Max (offsetTime, alphaTime));
		
		// 表示しているカウントを解除していく
		int index = _list.Count;
		while (index > 0)
		{
			DamageTextEntry entry = _list[--index];
			// Offset and alpha are timed from movementStart, so during the stay the entry holds
			// still at the curves' start values, while scale below is timed from entry.time and
			// pops in at once.
			float elapsed = time - entry.movementStart;
			entry.offset = _factory.offsetCurve.Evaluate(elapsed);
			float alpha = _factory.alphaCurve.Evaluate (elapsed);
			// The 0.002 floor keeps the widgets from reaching zero alpha.
			entry.label.alpha = Mathf.Max (0.002f, alpha * entry.alphaScale);
			entry.sprite.alpha = Mathf.Max (0.002f, alpha * entry.alphaScale);
			// スケール
			float scale = _factory.scaleCurve.Evaluate (time - entry.time) * _factory.baseScale * entry.textScale;
			Vector3 localScale = scale * Vector3.one;
			if (entry.root.transform.parent.lossyScale.x < 0)
			{
				localScale.x *= -1f;
			}
			entry.root.transform.localScale = localScale;
			
			if (elapsed > deleteTime)
			{
				Delete (entry);
			}
		}
		
		// 座標反映
		float height = 0f;
		index = _list.Count;
		while (index > 0)
		{
			DamageTextEntry entry = _list[--index];
			height = Mathf.Max (height, entry.offset);
			entry.root.transform.localPosition = new Vector3 (entry.position.x, entry.position.y + height, entry.position.z);
			height += Mathf.Round (entry.root.transform.localScale.y);
		}
	}
	
	// 削除してキャッシュへ戻す.
	void Delete(DamageTextEntry ent) {
		// The factory hides the entry, puts it back under the factory object and clears its owner.
		_factory.StashEntry(ent);
		_list.Remove(ent);
	}
	/// <summary>
	/// Called by the factory when it takes this entry for reuse; the factory has already removed it
	/// from its own used list.
	/// </summary>
	public void OnRecycleEntry(DamageTextEntry ent) {
		_list.Remove(ent);
		ent.owner = null;
	}
}
