/*
 * Shows the version-up page. Each time it is enabled, it reads the store URL and reward count from
 * the UserDataModel, then shows the reward as two digit sprites or hides it when there is none.
 * The OK button opens the stored URL, which is filled only in OnEnable, so OK relies on the page
 * having been enabled first.
 */
using UnityEngine;

public class VersionUpPageController : UIControllerBase
{
    // ボタン

    // OKボタンのゲームオブジェクト
    public GameObject OKButton;

    // 報酬
    public GameObject RewardContents;

    [System.Serializable]
    public class SpriteNum
    {
        /// <summary>
        /// spriteName is set to a single digit string, so the atlas needs sprites named 0 through
        /// 9.
        /// </summary>
        public UISprite num10; //10の位
        public UISprite num01; //1の位
    }
    public SpriteNum RewardNum; //報酬数

    // Storeへ遷移用一時変数
    private string storeURL;

    void Awake()
    {
        // ボタンイベント登録

        if (OKButton != null)
        {
            RegistUIButton(OKButton, "OnOKButtonClicked");
        }
    }

    /// <summary>
    /// Runs on every enable rather than once, so a reused page picks up the current model values.
    /// </summary>
    void OnEnable()
    {
        // 子オブジェクトの検索
        GameObject ContentObj = this.transform.parent.gameObject;
        SetFont(ContentObj);

        // データを引っ張ってきてストアURLを格納
        UserDataModel userDataModel = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        storeURL = userDataModel.appVersion.storeUrl;

        // なんかオブジェクトが一発で使えないのでnum棒じゃなくて10と1で配列を作る
        // 報酬が無い場合非表示
        if (userDataModel.appVersion.rewardNum > 0)
        {
            RewardContents.SetActive(true);
            string rewardNum = userDataModel.appVersion.rewardNum.ToString();

            int[] SetRewardNum = new int[rewardNum.Length];
            for (int i=0;i<SetRewardNum.Length;i++)
            {
                // Each character becomes one digit, e.g. a reward of 25 gives [2, 5].
                SetRewardNum[i] = int.Parse(rewardNum.Substring(i, 1));
            }
            // 10の位と1の位で分ける
            int tmpNum10 = 0;
            int tmpNum01 = 0;
            switch (SetRewardNum.Length)
            {
                case 2:
                    tmpNum10 = SetRewardNum[0];
                    tmpNum01 = SetRewardNum[1];
                    break;
                // With one digit the tens sprite shows 0, so a reward of 7 is drawn as 0 and 7.
                case 1:
                    tmpNum10 = 0;
                    tmpNum01 = SetRewardNum[0];
                    break;
            }


            // 10の位に当たるスプライト
            RewardNum.num10.spriteName = tmpNum10.ToString();
            // 1の位に当たるスプライト
            RewardNum.num01.spriteName = tmpNum01.ToString();
        }
        else
        {
            // 0だったら報酬画像非表示
            RewardContents.SetActive(false);
        }

    }

    // Use this for initialization
    void Start()
    {

    }

    // OKボタン
    public void OnOKButtonClicked()
    {
        // ストアアプリを立ち上げる
        Application.OpenURL(storeURL);
    }
}
