/*
 * Pools damage text entries and holds the font, atlas, curves and spread that DamageText reads.
 * Start builds 20 entries, each a root object with a label and a sprite, and puts them in the
 * unused list. GetEntry hands out from the unused list, or, when that is empty, takes the oldest
 * entry in use and tells its owner to drop it. StashEntry hides an entry and puts it back in the
 * unused list.
 */
using UnityEngine;
using System.Collections.Generic;
public class DamageTextFactory : MonoBehaviour {
	public UIFont font;
	public Color color;
	public UIAtlas atlas;
	public UILabel.Effect effect;
	public float baseScale;
	/// <summary>
	/// Default curves: the offset rises from 0 to 40 over 3 seconds, the alpha holds 1 until its
	/// first key at 1 second and fades to 0 by 3 seconds, and the scale grows from 0 to 1 in 0.25
	/// seconds.
	/// </summary>
	public AnimationCurve offsetCurve = new AnimationCurve (new Keyframe (0f, 0f), new Keyframe (3f, 40f));
	public float alphaReduction = 0.2f;
	public AnimationCurve alphaCurve = new AnimationCurve (new Keyframe (1f, 1f), new Keyframe (3f, 0f));
	public AnimationCurve scaleCurve = new AnimationCurve (new Keyframe (0f, 0f), new Keyframe (0.25f, 1f));
	public Vector3 positionRandomRange;

	// 最大数
	private const int EntryCount = 20;
	// 使用中のリスト
	private LinkedList<DamageTextEntry> _usedList = new LinkedList<DamageTextEntry> ();
	// 未使用のリスト
	private List<DamageTextEntry> _unusedList = new List<DamageTextEntry> ();

	// Start is called just before any of the Update methods is called the first time.
	void Start ()
	{
		// 作成
		for (int i = 0; i < EntryCount; i++)
		{
			DamageTextEntry entry = new DamageTextEntry ();
			entry.time = Time.realtimeSinceStartup;
			
			// オブジェクト作成
			entry.root = GameObjectUtility.AddChild (i.ToString (), gameObject);
			entry.root.layer = Config.LAYER_FRONT3D;
			entry.invisibleRoot = entry.root.AddComponent<InvisibleUIWidget> ();
			entry.invisibleRoot.invisibleScale = 1e-06f;

			entry.label = NGUITools.AddWidget<UILabel> (entry.root);
			entry.label.name = "Label";
			entry.label.effectStyle = effect;
			entry.label.font = font;
			entry.label.text = "0";

			entry.sprite = NGUITools.AddWidget<UISprite> (entry.root);
			entry.invisibleSprite = entry.sprite.gameObject.AddComponent<InvisibleUIWidget> ();
			entry.sprite.name = "Sprite";
			entry.sprite.atlas = atlas;
			entry.sprite.spriteName = "miss";

			entry.position = Vector3.zero;
			entry.alphaScale = 1f;
			
			_unusedList.Add (entry);
		}
	}

	// 取得
	public DamageTextEntry GetEntry ()
	{
		DamageTextEntry result;
		if (_unusedList.Count > 0)
		{
			// Taking from the end of the list means the removal needs no shifting.
			result = _unusedList [_unusedList.Count - 1];
			_unusedList.RemoveAt (_unusedList.Count - 1);
		}
		else
		{
			// Taking an entry that is still shown relies on its owner being set, which
			// DamageText.Add does right after GetEntry.
			result = _usedList.First.Value;
			_usedList.RemoveFirst ();
			result.owner.OnRecycleEntry (result);
		}
		
		// Clears timing, offset and fade so a reused entry starts fresh; the caller sets its
		// position, stay and text.
		result.time = Time.realtimeSinceStartup;
		result.invisibleRoot.Visible ();
		result.offset = 0f;
		result.alphaScale = 1f;
		
		// 登録
		_usedList.AddLast (result);
		
		return result;
	}
	
	// アイテムをキャッシュへ戻す
	public void StashEntry (DamageTextEntry ent)
	{
		// リストから消す
		_usedList.Remove (ent);
		
		// キャッシュにしまっておく
		_unusedList.Add (ent);
		
		// 表示を非表示に
		ent.invisibleRoot.Invisible ();
		// Cameraを戻す
		ent.root.transform.parent = transform;
		// デフォルトの親を戻す
		ent.parent = null;
		ent.owner = null;
	}
}
