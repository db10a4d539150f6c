/*
 * Fills one entry of the present list from a PresentDataModel. Update calls Init whenever `_init`
 * is false; Refresh and OnDisable clear it, so the entry redraws from the current model on the
 * next frame. Init sets the name, replaces the item icon with a freshly built ItemIconController,
 * and writes the count and message.
 */
using UnityEngine;

/*----------------------------------------------------------
	[PresentBaseController]

	プレゼント用の展開しているやつ

-----------------------------------------------------------*/
public class PresentBaseController : UIControllerBase
{
	/*----------------------------------------------------------
		[パブリック変数]

	-----------------------------------------------------------*/
	private const int STATUS_NOT_RECEIVE = 0;			// 未受取状態を表す報酬ステータス
	private const int STATUS_RECEIVED = 1;				// 受取済みの状態を表す報酬ステータス
	private const int STATUS_DELETE = 2;				// 削除済みの状態を表す報酬ステータス

	// 配布元
	private const int SEND_FROM_GACHA = 1;							//ガチャから
	private const int SEND_FROM_MEDAL_EXCHANGE = 2;					//メダル交換
	private const int SEND_FROM_QUEST = 3;							//クエストから
	private const int SEND_FROM_BATTLE = 4;							//バトルから
	private const int SEND_FROM_COLLECTION_BONUS = 5;				//コレクション登録のボーナスポイント
	private const int SEND_FROM_SHOP = 6;							//ショップ
	private const int SEND_FROM_EVENT = 7;							//イベント報酬
	private const int SEND_FROM_OTHER = 8;							//その他
	private const int SEND_FROM_APOLOGY = 9;						//謝罪

	public UILabel Name;											//お知らせとかにつくであろう名前
	public UILabel Description;
	public UILabel Num;

	public PresentDataModel model = null;

	public GameObject Item;											//【アイテム】　【ツムギ】　【あぶすとーん】などの表示部分
	public GameObject ItemIconBase;									//アイテムのアイコンプレハブ

	private bool _init = false;
	private GameObject _icon = null;								//現在表示中のアイコン

	#region override

	/*----------------------------------------------------------
		Awake関数		: 初期化

		param			: なし

		ret				: なし

	-----------------------------------------------------------*/
	void Awake()
	{

	}

	void Update()
	{
		if( !_init )
		{
			Init();
		}
	}

	void OnDisable()
	{
		// Re-enabling the object rebuilds the entry, so a model changed while it was hidden is
		// shown.
		this._init = false;
	}

	#endregion

	// 初期化にて内容を記入
	private void Init()
	{
		this._init = true;

		if( null != this.model )
		{
			// For these categories the name comes from the present's own detail record; every
			// other category is looked up by category and object id.
			if( this.model.categoryId == (int)GameWebAPI.ItemIconSet.CategoryType.CHARA || 
					this.model.categoryId == (int)GameWebAPI.ItemIconSet.CategoryType.ROSTER_UNIT ||
					this.model.categoryId == (int)GameWebAPI.ItemIconSet.CategoryType.GUILD_ACT_ITEM ||
					this.model.categoryId == (int)GameWebAPI.ItemIconSet.CategoryType.GUILD_PASSPORT ||
					this.model.categoryId == (int)GameWebAPI.ItemIconSet.CategoryType.GUILD_TROUPE_EMBLEM)
			{
				this.Name.text = this.model.detail.name;
			}
			else
			{
				this.Name.text = ItemIconUtility.GetItemName( this.model.categoryId, this.model.objectId );
			}

			// Each Init adds a new icon child, and Refresh and re-enabling clear _init, so the
			// icon added by the previous Init is removed first.
			if( null != this._icon )
			{
				Destroy( this._icon );
			}
			// The icon prefab is instantiated under Item and set up from the model before its Init
			// runs.
			var ic = NGUITools.AddChild( Item, ItemIconBase );
			this._icon = ic;
			var icon = ic.GetComponent<ItemIconController>();
			icon.CategoryId = this.model.categoryId;
			icon.ObjectId = this.model.objectId;
			icon.CardImg = this.model.detail.img;
			icon.Init();


			// For example, num 3 shows "×3".
			this.Num.text = "×" + this.model.num;
			this.Description.text = this.model.message;

	
		}
	}

	// <summary>
	// リフレッシュ
	// </summary>
	public void Refresh()
	{
		// Only clears the flag; the redraw happens in the next Update.
		this._init = false;
	}

}
