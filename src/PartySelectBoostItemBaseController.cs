/*
 * Shows one boost item in the list at the bottom of the party edit screen. SetBoostItemInfoData
 * copies the item's ids, name and texture, and decides whether it can be selected. If a waiting
 * time remains, it starts a one-second CountDown that keeps the timer label current and re-enables
 * the item when the time runs out. UpdateLimitTime renders the label from the remaining time, the
 * owned count and the isCheck/isOtherCheck flags. ChangeCheckStatus toggles selection only while
 * isEnable is true.
 */
using UnityEngine;
using System.Collections;

/*----------------------------------------------------------
	[PartySelectBoostItemBaseController]

	ブーストアイテム表示
	・パーティ編集画面
	　画面下のブーストアイテム一覧で使われている

-----------------------------------------------------------*/
public class PartySelectBoostItemBaseController : MonoBehaviour
{
	/*----------------------------------------------------------
		[パブリック変数]

	-----------------------------------------------------------*/
	private BoostItemInfoData boostItemInfoData;
	public UITexture BoostItemTexture;
	public UILabel NameLabel;
	public UILabel TimerLabel;
	public GameObject CheckIcon;

	public int boostItemMstId;

	public int effectTarget;

	/// <summary>
	/// Set only through ChangeCheckStatus; UpdateLimitTime reads it to choose between the selected
	/// and unselected text.
	/// </summary>
	public bool isCheck;

	public bool isEnable = true;

	/// <summary>
	/// Cleared when this item becomes checked; while true, the status text uses the dimmed colour.
	/// </summary>
	public bool isOtherCheck = false;

	/// <summary>
	/// Remaining seconds before the item can be used; it stays 0 unless the data carries a positive
	/// limitTimeCount.
	/// </summary>
	private long limitTime;

	/*----------------------------------------------------------
		Awake関数		: 初期化前処理

		param			: なし

		ret				: なし

	-----------------------------------------------------------*/
	void Awake()
	{

	}

	/*----------------------------------------------------------
		Start関数		: 初期化処理

		param			: なし

		ret				: なし

	-----------------------------------------------------------*/
	void Start()
	{

	}

	/*----------------------------------------------------------
		Update関数		: 更新処理

		param			: なし

		ret				: なし

	-----------------------------------------------------------*/
	void Update()
	{

	}

	/*----------------------------------------------------------
		OnEnable関数	: オブジェクトが有効になった時

		param			: なし

		ret				: なし

	-----------------------------------------------------------*/
	void OnEnable()
	{

	}

	/*----------------------------------------------------------
		OnDisable関数	: オブジェクトが無効になったとき

		param			: なし

		ret				: なし

	-----------------------------------------------------------*/
	void OnDisable()
	{

	}

	/*----------------------------------------------------------
		SetBoostItemInfoData関数	: 新規データを設定

		param			: data		ブーストアイテム情報

		ret				: なし

	-----------------------------------------------------------*/
	public void SetBoostItemInfoData( BoostItemInfoData data )
	{
		this.boostItemInfoData = data;

		this.boostItemMstId = data.boostItemMstId;
		this.effectTarget = data.effectTarget;

		if (this.NameLabel != null)
		{
			this.NameLabel.text = string.Format("{0}", data.name);
		}

		if (this.BoostItemTexture != null)
		{
			var texture = TextureListModel.GetTextureModel("item/boost", data.img + ".jpg");
			if (texture != null)
			{
				var tex = texture.Texture;
				this.BoostItemTexture.mainTexture = tex;
			}
		}

		// While time remains, the item cannot be selected; CountDown decides whether it becomes
		// selectable again.
		if( data.limitTimeCount > 0 )
		{
			this.limitTime = data.limitTimeCount;
			this.isEnable = false;
			StartCoroutine( this.CountDown() );
		}

		// This check runs after the countdown starts; the countdown's end keeps isEnable false
		// while a similar effect is in use.
		if (this.boostItemInfoData.useSimilarEffect)
		{
			// 効果発動可能なくなるため選択不可にする
			this.isEnable = false;
		}

		// Draws the label immediately instead of waiting for the first countdown tick.
		this.UpdateLimitTime();
	}

	private IEnumerator CountDown()
	{
		// Ticks once a second; each tick subtracts one and redraws, so 3 seconds gives the labels
		// 00:00:02, 00:00:01 and then the status text.
		while( this.limitTime > 0 )
		{
			yield return new WaitForSeconds( 1.0f );

			this.limitTime--;
			if (this.limitTime == 0)
			{
				this.limitTime = 0;
				// At zero the item becomes selectable again unless a similar effect is already in
				// use.
				this.isEnable = !this.boostItemInfoData.useSimilarEffect;
			}

			this.UpdateLimitTime();
		}
	}

	/*----------------------------------------------------------
		IsSetBoostItemInfoData関数	: データが設定されているか

		param			: なし

		ret				: true		データ設定済み
						  false		データ未設定

	-----------------------------------------------------------*/
	public bool IsSetBoostItemInfoData()
	{
		return (this.boostItemInfoData != null);
	}

	/*----------------------------------------------------------
		UpdateLimitTime関数	: 残り時間表示を更新

		param			: なし

		ret				: なし

	-----------------------------------------------------------*/
	public void UpdateLimitTime()
	{
		if (this.boostItemInfoData == null)
		{
			return;
		}

		// A positive time is drawn in red as hours, minutes and seconds.
		if (this.limitTime > 0)
		{
			this.TimerLabel.text = string.Format("[9f0101]{0}[-]", this.CalcLimitTime(this.limitTime));
		}

		if (this.limitTime == 0)
		{
			// With none owned, the item is marked unowned, disabled and unchecked, whatever the
			// earlier state.
			if (this.boostItemInfoData.num == 0)
			{
				this.TimerLabel.text = "[9f0101]未所持[-]";
				this.isEnable = false;
				this.CheckIcon.SetActive(false);
			}
			else
			{
				// The bright colour is used only when the item is enabled and not overridden by
				// another selection; otherwise the dimmed colour is used.
				var colorStr = (isEnable && !isOtherCheck ? "ffd11b" : "7b6423");
				if (this.isCheck)
				{
					this.TimerLabel.text = string.Format("[{0}]{1}[-]", colorStr, "使用選択中");
				}
				else
				{
					this.TimerLabel.text = string.Format("[{0}]{1}[-]", colorStr, "未選択");
				}
			}
		}
	}

	/*----------------------------------------------------------
		ChangeCheckStatus関数	: 「使用を選択」の表示を切り替える

		param			: StatusFlg				true:表示／false:非表示

		ret				: なし

	-----------------------------------------------------------*/
	public bool ChangeCheckStatus(bool StatusFlg)
	{
		// A disabled item ignores the request, leaves its state alone and reports false.
		if (this.isEnable == false)
		{
			return false;
		}

		this.CheckIcon.SetActive(StatusFlg);
		this.isCheck = StatusFlg;

		// The label is not redrawn here; UpdateLimitTime has to run afterwards to show the new
		// status text.
		if (StatusFlg)
		{
			this.isOtherCheck = false;
		}

		return true;
	}

	/*----------------------------------------------------------
		CalcLimitTime関数	: 残り時間を算出する

		param			: value

		ret				: 残り時間
	-----------------------------------------------------------*/
	private string CalcLimitTime(long value)
	{
		var retString = "{0:D2}:{1:D2}:{2:D2}";
		var H = 0;
		var M = 0;
		var S = 0;

		// 空だったら0で埋める
		if (value > 0)
		{
			// Hours are not wrapped at 24: 3725 gives "01:02:05", and 90000 gives "25:00:00".
			H = (int)(value / 3600);
			M = (int)((value / 60) % 60);
			S = (int)(value % 60);
		}

		retString = string.Format(retString, H, M, S);
		return retString;
	}
}
