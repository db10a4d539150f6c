/*
 * Runs the animated login bonus presentation. It fills the bonus sheet, today's reward detail, any
 * special reward and the next-bonus panel, then plays one animation and pauses it at set points to
 * wait for taps. BonusAStep moves through Stop, ShowList, WaitForTouchScreen, ShowDetail,
 * WaitForTouchOK and Over. Start begins playback, Update stops the clip 1.8 and 2.75 seconds past
 * the start time, and the two tap handlers resume it from the saved time. The OK handler also
 * deactivates the page and tells HomePageController to continue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ログインボーナス登場演出のコントローラ
/// </summary>
public class LoginBonusListPageController : UIControllerBase
{
    /// <summary>
    /// 報酬演出ステップ.
    /// </summary>
	private enum BonusAnimStep : int
	{
		/// <summary>
		/// Update acts only in ShowList and ShowDetail, and the tap handlers change steps only in
		/// the two Wait steps, so Stop and Over produce no step changes.
		/// </summary>
		Stop = 0,				// 演出停止中（プログラム的な演出停止中はこのステップ）
		ShowList = 1,			// ボーナス一覧表示中
		WaitForTouchScreen = 2,	// ボーナス一覧表示終了待ち
		ShowDetail = 3,			// 本日報酬詳細表示中
		WaitForTouchOK = 4,		// 本日報酬詳細表示終了待ち
		Over = 5,				// 演出終了＝Overステップが来たら、ログインボーナス表示終了メッセージ送信
	}

    /********************************************************
	 * Public変数
	 ********************************************************/
	/// <summary>
	/// 全ページ
	/// </summary>
	public GameObject Page;
    /// <summary>
	/// 周ラベル
	/// </summary>
	public UILabel SheetNumLabel;
	/// <summary>
    /// 今日のボーナス画像
    /// </summary>
	public UISprite NextBonusSprite;
	/// <summary>
    /// 今日のボーナスの日数の画像としての文字
    /// </summary>
	public UISprite NextBonusStepSprite;
	/// <summary>
    /// 今日のボーナス数ラベル
    /// </summary>
	public UILabel NextBonusNumLabel;
	/// <summary>
    /// 今日のボーナス内容ラベル
    /// </summary>
	public UILabel NextBonusContentLabel;
	/// <summary>
    /// ボーナス一覧の親
    /// </summary>
	public GameObject BonusListParent;
	/// <summary>
    /// ボーナス詳細の親
    /// </summary>
	public GameObject BonusDetailParent;
    /// <summary>
	/// タッチボタン
	/// </summary>
	public GameObject TouchScreenButton;
    /// <summary>
	/// タッチボタンOK
	/// </summary>
	public GameObject TouchOKButton;
    /// <summary>
	/// OKボタン親
	/// </summary>
	public GameObject TouchOKParent;
    /// <summary>
	/// 白線表示
	/// </summary>
	public GameObject SpriteWhiteLine;
    /// <summary>
    /// ボーナス詳細のスプライト
    /// </summary>
	public UISprite LoginBonusDetailSprite;
    /// <summary>
    /// ボーナス詳細のラベル
    /// </summary>
	public UILabel LoginBonusDetailLabel;
    /// <summary>
    /// 特別報酬の詳細スプライト
    /// </summary>
	public UISprite SpecialRewardDetailSprite;
    /// <summary>
    /// 特別報酬の詳細ラベル
    /// </summary>
	public UILabel SpecialRewardDetailLabel;
    /// <summary>
    /// 親を選択した状態で、はめ込んだアニメーション１つを使って演出.
    /// </summary>
	public GameObject BonusAnimParent;

    /********************************************************
     * Private変数
     ********************************************************/
	/// <summary>
    /// 演出のアニメーションステート.
    /// </summary>
    private AnimationState BonusAnimState;

    /// <summary>
    /// アニメーション用のAnimation
    /// </summary>
    private UnityEngine.Animation BonusAnim;

    /// <summary>
    /// アニメーション開始時刻.
    /// </summary>
    private float BonusAnimStartTime;

    /// <summary>
    /// 演出途中停止中の停止時間.
    /// </summary>
	private float BonusAnimTime;

    /// <summary>
	/// 報酬演出ステップ.
	/// </summary>
	private BonusAnimStep BonusAStep;

	/// <summary>
	/// ボーナス一覧のMstModel.
	/// </summary>
	private LoginBonusMstModel[] BonusListModel;

    /// <summary>
	/// ログインボーナスリザルトモデル.
	/// </summary>
	private LoginBonusResultModel ResultModel;


    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        if (this.TouchScreenButton != null)
        {
            RegistUIButton(this.TouchScreenButton, "OnTouchScreenButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if (this.TouchOKButton != null)
        {
            RegistUIButton(this.TouchOKButton, "OnTouchOKButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        // ボーナス表示ステップを初期化
        this.BonusAStep = BonusAnimStep.Stop;
    }

    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
        // バックボタンを無効にする
        LayerManager.DisableBackInput();
        LayerManager.ChangeLayerRecursively(this.Page.transform, Config.LAYER_2DPOPUP);

        LoginBonusResultModel resultModel = Singleton<DataBase>.Instance.GetModel<LoginBonusResultModel>();
        // An early return here leaves BonusAStep at Stop. The animation never starts, and only the
        // page-closing part of the OK handler still works.
        if (resultModel == null)
        {
            return;
        }
        if (resultModel.loginBonusToday == null)
        {
            return;
        }

        //周表記
        if (this.SheetNumLabel != null)
        {
            // Here the sheet label gets the bare number with no suffix.
            SheetNumLabel.text = resultModel.loginBonusToday.sheet.ToString();
        }

        //ボーナス本日の内容表示
        LoginBonusDetailSprite.atlas.name = "Item_Img";
        // Today's detail picks its sprite with getSpriteNameFromItemAtlas under the Item_Img atlas
        // name. The sheet slots use getSpriteNameByRewardType instead.
        LoginBonusDetailSprite.spriteName = this.getSpriteNameFromItemAtlas(resultModel.loginBonusToday.rewardType);
        // {0} is a line break, followed by the name and count in gold markup, e.g. a count of 5
        // ends with "×5[-]を手に入れました！".
        LoginBonusDetailLabel.text = string.Format("ログインボーナスで{0}[FFD700]{1}×{2}[-]を手に入れました！"	, System.Environment.NewLine,
												   resultModel.loginBonusToday.rewardName, resultModel.loginBonusToday.rewardNum);

        // ログインボーナス一覧の表示状態を判別して表示
        this.CheckShowBonusList();

        //次に貰えるログインボーナスを表示
        LoginBonusMstModel loginBonusNext = resultModel.loginBonusNext;
        // A missing next bonus only skips this panel; the animation and special reward parts below
        // still run.
        if (loginBonusNext != null)
        {
            //獲得物を表示
            GameObject nextNameObj = GameObject.Find("Sprite_Next_Bonus/Label_Reward_Name");
            // The digit sprites for the next bonus are looked up under
            // Sprite_Next_Bonus/Sprite_RewardNum_1 to 5 by showLoginBonusItemNum.
            nextNameObj.GetComponentInChildren<UILabel>().text = string.Format("{0}{1}×{2}", loginBonusNext.rewardName, System.Environment.NewLine, loginBonusNext.rewardNum.ToString());

            //獲得個数を表示
            this.showLoginBonusItemNum("Sprite_Next_Bonus", loginBonusNext.rewardNum);

            //種類(ストーン・ゴールド等)を表示
            GameObject nextTypeObj = GameObject.Find("Sprite_Next_Bonus/Sprite_Bonus_Bg");
            nextTypeObj.GetComponentInChildren<UISprite>().atlas.name = "login_bonus_parts";
            nextTypeObj.GetComponentInChildren<UISprite>().spriteName = this.getSpriteNameByRewardType(loginBonusNext.rewardType);

            //日目を表示
            GameObject nextStepObj = GameObject.Find("Sprite_Next_Bonus/Sprite_Bonus_Step");
            nextStepObj.GetComponentInChildren<UISprite>().atlas.name = "login_bonus_parts";
            nextStepObj.GetComponentInChildren<UISprite>().spriteName = loginBonusNext.step.ToString();
        }

		// ボーナス演出開始
		if (this.BonusAnimParent != null)
		{
			// The state is picked by the name sort_panel_loginB. If several states share that
			// name, the last one iterated is kept.
			this.BonusAnim = this.BonusAnimParent.GetComponent<UnityEngine.Animation> ();
			foreach (AnimationState animState in this.BonusAnim) {
				if (animState.name == "sort_panel_loginB") {
					this.BonusAnimState = animState;
				}
			}

			// Update measures both pause points from this value.
			this.BonusAnimStartTime = this.BonusAnimState.time;
			this.BonusAnim.Play();
			this.BonusAStep = BonusAnimStep.ShowList;
		}

        // 特別付与のログインボーナスがある場合、詳細を表示
        if (resultModel.loginSpecialRewardToday == null ||
            resultModel.loginSpecialRewardToday.Length == 0)
        {
            // With no special rewards, the sprite, its label and the white divider are hidden.
            this.SpecialRewardDetailSprite.gameObject.SetActive(false);
            this.SpecialRewardDetailLabel.gameObject.SetActive(false);
            this.SpriteWhiteLine.SetActive(false);
        }
        else
        {
            foreach (LoginSpecialRewardMstModel loginSpecialReward in resultModel.loginSpecialRewardToday)
            {
                // Entries with mstId of 0 or less are skipped. Each remaining entry overwrites the
                // same sprite and label, so only the last qualifying one is shown. If none
                // qualifies, the sprite and label keep their prefab content and stay visible.
                if (loginSpecialReward.mstId > 0)
                {
                    SpecialRewardDetailSprite.atlas.name = "Item_Img";
                    SpecialRewardDetailSprite.spriteName = this.getSpriteNameFromItemAtlas(loginSpecialReward.rewardType);

                    SpecialRewardDetailLabel.text = string.Format("{0}で{1}[FFD700]{2}×{3}[-]を手に入れました！"
                                                                  , loginSpecialReward.title, System.Environment.NewLine, loginSpecialReward.rewardName, loginSpecialReward.rewardNum);
                }
            }
        }
    }

    /// <summary>
    /// Caches the result model and bonus list in fields and paints every slot of the sheet. It
    /// reads loginBonusToday without a null check and relies on Start having returned before this
    /// call when that was null.
    /// </summary>
    private void CheckShowBonusList()
	{
		// ボーナス一覧を取得
		this.ResultModel = Singleton<DataBase>.Instance.GetModel<LoginBonusResultModel>();
		this.BonusListModel = ResultModel.loginBonusList;
		if (BonusListModel == null)
		{
			return;
		}
		foreach (LoginBonusMstModel loginBonusMstModel in BonusListModel)
		{
			int step = loginBonusMstModel.step;
			// Step 2 maps to Sprite_Item_Bg/Sprite_2_Item, whose children hold the digit sprites,
			// day sprite, stamps and the ef_stamp_kira_2 effect.
			string prefix = "Sprite_" + step + "_Item";

			//獲得個数を表示
			this.showLoginBonusItemNum("Sprite_Item_Bg/" + prefix, loginBonusMstModel.rewardNum);

			//日数を表示
			GameObject daysObj = GameObject.Find("Sprite_Item_Bg/" + prefix + "/Sprite_Days");
			daysObj.GetComponentInChildren<UISprite>().atlas.name = "login_bonus_parts";
			daysObj.GetComponentInChildren<UISprite>().spriteName = loginBonusMstModel.step.ToString();

			//種類(ストーン・ゴールド等)を表示
			GameObject typeObj = GameObject.Find("Sprite_Item_Bg/" + prefix);
			typeObj.GetComponentInChildren<UISprite>().atlas.name = "login_bonus_parts";
			typeObj.GetComponentInChildren<UISprite>().spriteName = this.getSpriteNameByRewardType(loginBonusMstModel.rewardType);

			// スタンプ演出の白い丸 演出を一旦出さないようにする
			GameObject stampBackPrefab = GameObject.Find("Sprite_Item_Bg/" + prefix + "/Sprite_Stamp_back");
			if (stampBackPrefab != null) {
				stampBackPrefab.SetActive(false);
			}

			// Earlier days get the still stamp with no sparkle. Today's slot gets the animated
			// stamp, the sparkle and a replay of its background animation. Later days hide all
			// three. With today at step 4, steps 1 to 3 are still, step 4 animates, and 5 onward
			// are blank.
			if (loginBonusMstModel.step < ResultModel.loginBonusToday.step)
			{
				//スタンプを表示
				GameObject stampPrefab = GameObject.Find("Sprite_Item_Bg/" + prefix + "/Sprite_Stamp");
				if (stampPrefab != null) {
					stampPrefab.SetActive(false);
				}
				GameObject stampNonanimPrefab = GameObject.Find("Sprite_Item_Bg/" + prefix + "/Sprite_Stamp_nonanim");
				if (stampNonanimPrefab != null) {
					stampNonanimPrefab.SetActive(true);
				}

				// スタンプ演出のキラキラ 演出を出さないようにする
				GameObject stampKiraPrefab = GameObject.Find("Sprite_Item_Bg/" + prefix + "/ef_stamp_kira_" + step);
				if (stampKiraPrefab != null) {
					stampKiraPrefab.SetActive(false);
				}
			}
			else if (loginBonusMstModel.step == ResultModel.loginBonusToday.step)
			{
				//スタンプを表示
				GameObject stampPrefab = GameObject.Find("Sprite_Item_Bg/" + prefix + "/Sprite_Stamp");
				if (stampPrefab != null) {
					stampPrefab.SetActive(true);
				}
				GameObject stampNonanimPrefab = GameObject.Find("Sprite_Item_Bg/" + prefix + "/Sprite_Stamp_nonanim");
				if (stampNonanimPrefab != null) {
					stampNonanimPrefab.SetActive(false);
				}


				// スタンプ演出のキラキラ 演出を出す
				GameObject stampKiraPrefab = GameObject.Find("Sprite_Item_Bg/" + prefix + "/ef_stamp_kira_" + step);
				if (stampKiraPrefab != null) {
					stampKiraPrefab.SetActive(true);
				}

				// 背景のアニメーションを再生する
				GameObject bgObj = GameObject.Find("Sprite_Item_Bg/" + prefix);
				if (bgObj != null) {
					UnityEngine.Animation anim = bgObj.GetComponent<UnityEngine.Animation>();
					if (anim != null) {
						anim.Play ();
					}
				}

			}
			else
			{
				GameObject stampPrefab = GameObject.Find("Sprite_Item_Bg/" + prefix + "/Sprite_Stamp");
				if (stampPrefab != null) {
					stampPrefab.SetActive(false);
				}
				GameObject stampNonanimPrefab = GameObject.Find("Sprite_Item_Bg/" + prefix + "/Sprite_Stamp_nonanim");
				if (stampNonanimPrefab != null) {
					stampNonanimPrefab.SetActive(false);
				}
				GameObject stampKiraPrefab = GameObject.Find("Sprite_Item_Bg/" + prefix + "/ef_stamp_kira_" + step);
				if (stampKiraPrefab != null) {
					stampKiraPrefab.SetActive(false);
				}
			}
		}
	}

	void OnEnable()
	{
		// SetAtlasTexture is inherited. It runs on every enable, and on the first one it runs
		// before Start fills the page.
		this.SetAtlasTexture();
	}

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
		// Animation.Stop rewinds the state, so its time is saved first for the tap handlers to
		// restore. The pause lands on the first frame at or past the threshold. With a start time
		// of 0, the list phase pauses at about 1.8 s, and after the screen tap the detail phase
		// runs from there until about 2.75 s.
		if (this.BonusAnimState != null && this.BonusAStep == BonusAnimStep.ShowList && this.BonusAnimState.time >= this.BonusAnimStartTime + 1.8) {
			// アニメーションを止めて、本日報酬詳細太字表示状態に変更
			this.BonusAnimTime = this.BonusAnimState.time;
			this.BonusAnim.Stop ();

			this.BonusAStep = BonusAnimStep.WaitForTouchScreen;
		} else if (this.BonusAnimState != null && this.BonusAStep == BonusAnimStep.ShowDetail && this.BonusAnimState.time >= this.BonusAnimStartTime + 2.75) {
			// アニメーションを止めて、待ちの状態に変更
			this.BonusAnimTime = this.BonusAnimState.time;
			this.BonusAnim.Stop ();

			this.BonusAStep = BonusAnimStep.WaitForTouchOK;
		}
    }

    /// <summary>
    /// ボーナス表示枠用スプライトをログインボーナス用Atlasから請求.
    /// </summary>
    /// <param name="rewardType"></param>
    /// <returns></returns>
    private string getSpriteNameByRewardType(int rewardType)
    {
        // Maps a reward type to a frame sprite name. Types outside 3 to 7 fall back to item_gold.
        string spriteName = string.Empty;
        switch (rewardType)
        {
            case 3:
                return spriteName + "item_stone";
            case 4:
                return spriteName + "item_gold";
            case 5:
                return spriteName + "item_summon";
            case 6:
                return spriteName + "item_medal";
            case 7:
                return spriteName + "icon_powerup";
            default:
                return spriteName + "item_gold";
        }
    }

    /// <summary>
    /// ボーナス詳細用スプライトをログインボーナス用Atlasから請求.
    /// </summary>
    /// <param name="rewardType"></param>
    /// <returns></returns>
    private string getSpriteNameFromItemAtlas(int rewardType)
	{
		// Same switch as getSpriteNameByRewardType except for types 3 and 5, which map to
		// item_summonblock and item_summonpt.
		string spriteName = string.Empty;
		switch (rewardType)
		{
		case 3:
			return spriteName + "item_summonblock";
		case 4:
			return spriteName + "item_gold";
		case 5:
			return spriteName + "item_summonpt";
		case 6:
			return spriteName + "item_medal";
		case 7:
			return spriteName + "icon_powerup";
		default:
			return spriteName + "item_gold";
		}
	}

    /// <summary>
    /// ボーナス枠内、報酬数表示.
    /// プレハブ内にある報酬数欄に、外部から送る数を表示する.
    /// </summary>
    /// <param name="prefix"></param>
    /// <param name="totalNum"></param>
    private void showLoginBonusItemNum(string prefix, int totalNum)
    {
        // 各桁ごとの値を求めて配列に追加
        List<int> eachNum = new List<int>();
        // Splits totalNum into up to five decimal digits, most significant first, dropping leading
        // zeros but keeping inner ones: 305 gives [3, 0, 5] and 12000 gives [1, 2, 0, 0, 0]. Zero
        // or negative totals add nothing. The top digit is not capped, so 123456 puts 12 first and
        // produces the sprite name item_12.
        int fifthNum = totalNum / 10000;
        bool isStart = false;
        if (fifthNum > 0)
        {
            isStart = true;
            eachNum.Add(fifthNum);
        }
        int fourthNum = (totalNum - (fifthNum * 10000)) / 1000;
        if (fourthNum > 0 || isStart)
        {
            isStart = true;
            eachNum.Add(fourthNum);
        }
        int thirdNum = (totalNum - (fifthNum * 10000) - (fourthNum * 1000)) / 100;
        if (thirdNum > 0 || isStart)
        {
            isStart = true;
            eachNum.Add(thirdNum);
        }
        int secondNum = (totalNum - (fifthNum * 10000) - (fourthNum * 1000) - (thirdNum * 100)) / 10;
        if (secondNum > 0 || isStart)
        {
            isStart = true;
            eachNum.Add(secondNum);
        }
        int firstNum = (totalNum - (fifthNum * 10000) - (fourthNum * 1000) - (thirdNum * 100) - (secondNum * 10)) / 1;
        if (firstNum > 0 || isStart)
        {
            isStart = true;
            eachNum.Add(firstNum);
        }

        // 配列に各桁ごとの値を求めて、表示する
        int[] eachNumArray = eachNum.ToArray();
        int maxRewardNumIndex = 0;
        // Slots are filled left to right: digit i goes to Sprite_RewardNum_i under prefix, and
        // unused slots are deactivated. So 305 shows 3, 0, 5 in slots 1 to 3 and hides slots 4 and
        // 5.
        for (int i = 1; i <= 5; i++)
        {
            maxRewardNumIndex = i - 1;
            if (i <= eachNumArray.Length)
            {
                GameObject numObj = GameObject.Find(prefix + "/Sprite_RewardNum_" + i);
                if (numObj != null)
                {
                    numObj.GetComponentInChildren<UISprite>().atlas.name = "login_bonus_parts";
                }
                if (numObj != null)
                {
                    // Digit sprites are named item_ plus the digit, e.g. item_3.
                    numObj.GetComponentInChildren<UISprite>().spriteName = "item_" + eachNumArray[maxRewardNumIndex];
                }
            }
            else
            {
                GameObject numObj = GameObject.Find(prefix + "/Sprite_RewardNum_" + i);
                if (numObj != null)
                {
                    numObj.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// A pointer down
    /// </summary>
    void OnTouchScreenButtonClicked()
    {
		// タッチ開始で、報酬詳細太字表示に表示変更
		if (this.BonusAStep == BonusAnimStep.WaitForTouchScreen)
		{
			// The saved time is restored before Play, so the clip continues from the pause point
			// instead of from the rewound start.
			this.BonusAnimState.time = this.BonusAnimTime;
			this.BonusAnim.Play ();

			this.BonusAStep = BonusAnimStep.ShowDetail;
		}
	}
	
	/// <summary>
	/// The step changes only in WaitForTouchOK, but the page-closing code below runs on every OK
	/// click, even mid-animation.
	/// </summary>
	void OnTouchOKButtonClicked()
	{
		// タッチ開始で、ログインボーナス演出表示終了を知らせる
		if (this.BonusAStep == BonusAnimStep.WaitForTouchOK)
		{
			// No Update branch handles Over, so the clip plays on to its end.
			this.BonusAnimState.time = this.BonusAnimTime;
			this.BonusAnim.Play ();

			this.BonusAStep = BonusAnimStep.Over;
		}

        // 演出を非表示にし、
        var loginBonusPage = UnityEngine.Object.FindObjectOfType<HomePageController>();
        // Closing needs a HomePageController in the scene; without one, the page stays active.
        if (loginBonusPage != null)
        {
            // The page is deactivated through PageLoader before the home page opens its info page
            // and refreshes its present count.
            Singleton<PageLoader>.Instance.SetPageActive ("login_bonus_list_page", false);
			loginBonusPage.OpenInfoPageAfterLoginBonus();
            loginBonusPage.RefreshPresentNum();
        }
	}
}
