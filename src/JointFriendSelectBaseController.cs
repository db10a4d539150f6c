/*
 * Fills one partner card on the joint-battle friend selection list from the
 * JointPartnerPartyDataModel assigned to model. It shows the user's name, level, last login and
 * summon points, the stats and leader skill of the party's leader unit, and a spawned unit view.
 * Filling is lazy: Update calls Init on the first frame while _init is false, and OnDisable clears
 * _init, so the card is rebuilt each time it is enabled again. model therefore has to be set
 * before the first Update after enabling. DispSelectFrame is separate and shows or hides
 * SelectFrame from isSelected only when a caller invokes it.
 */
using UnityEngine;

public class JointFriendSelectBaseController : UIControllerBase {

	//===============================================================
	//public変数
	//===============================================================

	public GameObject SelectFrame;

	//【対象の背景画像】
	public UISprite FriendBackground;
	//【フレンドアイコン】
	public UISprite IconFriend;
	//【ゲストアイコン】
	public UISprite IconGuest;
	//【ユーザー名】
	public UILabel UserNameLabel;
	//【サモンポイント数】
	public UILabel SummonPtLabel;
	//【最終ログイン日】
	public UILabel LastLoginLabel;

	//【ステータスコンテナ】
	public GameObject StatusContainer;
	//【スキルコンテナ】
	public GameObject SkillContainer;

	//【HP数値】
	public UILabel HPNum;
	//【ATK数値】
	public UILabel ATKNum;
	//【DEF数値】
	public UILabel DEFNum;
	//【スキル名】
	public UILabel SkillName;
	//【スキル詳細値】
	public UILabel SkillDetail;
	//【ユーザーLv】
	public UILabel UserLv;

	//【ステータスサモンポイント】
	public UILabel StatusSummonPt;
	//【スキルサモンポイント】
	public UILabel SkillSummonPt;

	//【unit_base】
	public GameObject UnitBase;
	//【UnitSkillPopupWindowController】
	public GameObject UnitSkillPopupWindowControllerObj;

	//初期化しているかどうかのフラグ
	public bool _init      = false;

	public string FriendBackgroundName;
	public string GuestBackgroundName;

	//===============================================================
	//private変数
	//===============================================================
	PartyUnitModel _learderUnitModel;

	GameObject _unitBaseObj;

	GameObject friendSelectPageController;

	//===============================================================
	//プロパティ
	//===============================================================

	public JointPartnerPartyDataModel model
	{
		get;
		set;
	}

	public bool isSelected
	{
		get;
		set;
	}

	//===============================================================
	//イベントハンドラー
	//===============================================================


	void Awake() {
		
	}

	/// <summary>
	/// 開始時初期化.
	/// </summary>
	void Start()
	{
	}

	/// <summary>
	/// ダイアログがアクティブになるたびに呼ばれる初期化.
	/// </summary>
	void Update()
	{
		// Init runs at most once per enable cycle. If model is assigned after the first Update
		// following enabling, nothing changes until OnDisable resets the flag.
		if(_init == false)
		{
			Init ();
		}
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
		// Clearing the flag here makes the next enable repaint the card from whatever model holds
		// at that time.
		_init = false;
	}

	//===============================================================
	//メソッド
	//===============================================================


	void Init()
	{
		// The flag is set before the null check, so a card whose model is still null uses up its
		// one Init call and stays empty.
		_init = true;

		if (model != null) {
			if (model.isFriend)
			{
			}
			else {
				// Non-friend partners lose the friend icon and get gray skill text. The friend
				// branch changes nothing, so those elements keep their prefab state.
				IconFriend.enabled = false;

				//フレンド以外文字色 灰色加工
				SkillName.color = Color.gray;
				SkillDetail.color = Color.gray;
			}

			//ボーナスユニットリーダー 取得
			foreach(var unit in model.partyList[0].partyUnit)
			{
				// Only the first party is scanned. The first unit with isLeaderUnit equal to 1
				// supplies every stat, skill and unit-view value below.
				if(unit.isLeaderUnit == 1)
				{
					_learderUnitModel = unit;
					break;
				}
			}

			string lastLogin = UIControllerUtility.DiffTimeToString (model.userData.updateDate);
			LastLoginLabel.text = lastLogin;
			// Concatenating string.Empty turns a null name into an empty label instead of
			// throwing; the same pattern converts the numbers below to text.
			UserNameLabel.text = model.userData.name + string.Empty;
			UserLv.text = model.userData.level.ToString();
			SummonPtLabel.text =  model.takeBattleGachaPoint + string.Empty;
			HPNum.text = _learderUnitModel.hp + string.Empty;
			ATKNum.text = _learderUnitModel.attack + string.Empty;
			DEFNum.text = _learderUnitModel.defense + string.Empty;
			// A missing skill name or statement becomes an empty label. Present texts go through
			// ReplaceNewLine with string.Empty before display.
			if(_learderUnitModel.leaderSkillName != null)
			{
				SkillName.text = UILabelUtility.ReplaceNewLine(_learderUnitModel.leaderSkillName,string.Empty);
			}
			else
			{
				SkillName.text = string.Empty;
			}
			if(_learderUnitModel.leaderSkillStatement != null)
			{
				SkillDetail.text = UILabelUtility.ReplaceNewLine(_learderUnitModel.leaderSkillStatement,string.Empty);
			}
			else
			{
				SkillDetail.text = string.Empty;
			}


			//回復ユニットなら文字表示を切替
			Transform statusName = this.transform.Find ("StatusContainer/Label_ATK");
			// The heading is found by its path under this transform. If the prefab has no
			// StatusContainer/Label_ATK, the heading keeps its prefab text.
			if(statusName != null)
			{
				// battleType 4 relabels the ATK heading as recovery power, while ATKNum still
				// shows the unit's attack value.
				if(_learderUnitModel.battleType == 4)
				{
					statusName.gameObject.GetComponent<UILabel>().text = "回復力";
				}
				else
				{
					statusName.gameObject.GetComponent<UILabel>().text = "攻撃力";

				}
			}

			//サモンポイント獲得
			StatusSummonPt.text  = "+" + model.takeBattleGachaPoint;
			SkillSummonPt.text  = "+" + model.takeBattleGachaPoint;

			// パラメーター補正 (origin)→(適用値)の表記に対応
			if( _learderUnitModel.isCorrected){
				// This runs after the plain values were written, so it wraps them. With originHp
				// 1200 and hp 1500, the label becomes "1200[ff0000] => (1500)[-]", with the
				// effective value in red NGUI markup.
				HPNum.text  = _learderUnitModel.originHp + "[ff0000]" + " => (" + HPNum.text +")[-]";
				ATKNum.text = _learderUnitModel.originAttack + "[ff0000]" + " => (" + ATKNum.text +")[-]";
				DEFNum.text = _learderUnitModel.originDefense  + "[ff0000]" + " => (" + DEFNum.text +")[-]";
			}

			if (UnitBase != null) {
				// A new unit view is added each time Init runs, and the earlier one is removed first.
				if (_unitBaseObj != null) {
					Destroy (_unitBaseObj);
				}
				// The view is parented under the child named Unit and moved to the 2D popup layer
				// so it renders with the card.
				var unitBaseObj = NGUITools.AddChild (this.transform.FindChild ("Unit").gameObject, UnitBase);
				_unitBaseObj = unitBaseObj;
				LayerManager.ChangeLayerRecursively (unitBaseObj.transform, Config.LAYER_2DPOPUP);
				UnitBaseController unitCtrl = unitBaseObj.GetComponent<UnitBaseController> ();
				if (unitCtrl != null) {
					// This writes originUnitLevel into unitLevel on the model object itself,
					// before the unit controller reads it in Init. Any other holder of that
					// PartyUnitModel sees the changed level.
					if(_learderUnitModel.originUnitLevel > 0) {
						_learderUnitModel.unitLevel = _learderUnitModel.originUnitLevel;
					}
					unitCtrl.PartyModel = _learderUnitModel;
					unitCtrl.Init ();
				}
				unitBaseObj.SetActive (true);
			}
		} 

	}


	public void DispSelectFrame()
	{
		// Callers set isSelected and then call this; the frame does not follow the property by
		// itself.
		if (isSelected) {
			SelectFrame.SetActive(true);
		}
		else
		{
			SelectFrame.SetActive(false);
		}
	}

}
