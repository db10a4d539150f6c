/*
 * Prepares the login page. It can clear cached user data, then requests user info and registers
 * atlas textures, font bundles listed in the FontNameList resource, and the title BGM bundle. When
 * the user info arrives with a review-flagged app version and no review login, the page load is
 * stopped and the user is logged out, then logged in again through review login, and this page is
 * reopened. Otherwise a group of requests is sent. A pending battle with an id above zero triggers
 * a battle-info request, which then requests loading tips, and the tips' image becomes one more
 * texture. Each step starts only from the previous step's callback.
 */
using System.Collections.Generic;
using UnityEngine;
using HgResponse;
using HgModel;
using System.IO;

public class LoginPagePretask : ConnectionTask {
    /// <summary>
    /// Defaults to true; when set, UserDataModel and LoadingTipMstModel[] are deleted before the
    /// user info request is added.
    /// </summary>
    private bool forceLoad;

    public LoginPagePretask(bool forceLoad = true) {
        this.forceLoad = forceLoad;
    }

    public override void OnStartConnection() {
        useUnload = false;

        if (forceLoad) {
            // logout時を想定してｎ
            Singleton<DataBase>.Instance.DeleteModel<UserDataModel>();
            Singleton<DataBase>.Instance.DeleteModel<LoadingTipMstModel[]>();
        }

        //ユーザ情報取得
        GetData<UserRequest, UserDataModel>(onReceiveUserInfo, false);

        List<string> textureNames = new List<string>();
        textureNames.Add("login_page_parts.png");

        AddTextureList("atlas", textureNames, false);

        List<string> textureCommonNames = new List<string>();
        textureCommonNames.Add("common_parts.png");
        textureCommonNames.Add("download_Page.png");

        UserDataModel user = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        // A missing user or an empty tutorialFinishTime both count as an unfinished tutorial and
        // add the three tutorial atlases.
        if(user == null || string.IsNullOrEmpty(user.tutorialFinishTime)) {
            // tutorial image
            textureCommonNames.Add("tutorial_parts.png");

            // tutorial battle image
            textureCommonNames.Add("tutorial_battle_basic_parts.png");

            // tutorial unit detail image
            textureCommonNames.Add("tutorial_unit_detail_basic_parts.png");
        }

        AddTextureList("atlas", textureCommonNames, true);

        // text asset
        TextAsset textAsset = Resources.Load("FontNameList") as TextAsset;

        if (textAsset != null) {
            // font Name
            List<string> fontNameList = new List<string>();

            // Lines are read until Peek reports the end of the text. Each line must have at least
            // two comma-separated fields, because the second one is taken as the font name.
            // Duplicates are skipped, so the lines "a,X" and "b,X" register X only once.
            using (StringReader reader = new StringReader(textAsset.text)) {
                while (reader.Peek() >= 0) {
                    string[] split = reader.ReadLine().Split(',');
                    string fontName = split[1];
                    if (!fontNameList.Contains(fontName)) {
                        fontNameList.Add(fontName);
                    }
                }
            }

            // 下記のバンドルはタイトル、ホーム、スト́ーリーが一緒なので入れている
            AddAssetbundleList("font", fontNameList, false, true);
        }

        // BGM
        List<string> bgmList = new List<string>() { 
            // Daldatra Title, HOME
            "maintheme_full", 
        };
        AddAssetbundleList("bgm", bgmList, false, true);
    }

    private void onReceiveUserInfo(UserDataModel model) {
        // Every one of these conditions must hold to switch to review login; a null model or a
        // null appVersion goes on to the normal request group.
        if (model != null && model.appVersion != null && model.appVersion.isReview && !Singleton<LoginManager>.Instance.IsReviewLogin) {

            Singleton<PageSwitchManager>.Instance.StopLoadPage();
            Singleton<LoginManager>.Instance.Logout();
            Singleton<LoginManager>.Instance.AddLoginOnFinishCallBack(OnFinishLogin);
            Singleton<LoginManager>.Instance.ReReviewLogin();

            // Returning here skips the request group, because the page load has just been stopped.
            return;
        }

        // All five requests are added to one group and enqueued together, and only the
        // pending-battle request has a callback.
        GroupConnectionTask task = new GroupConnectionTask();
        // ローディング時の豆知識
        task.AddRequest<UserGetLoadingTipsRequest, LoadingTipMstModel[]>(null, false);

        //ログインボーナスチェック(ログインのたびにガチャ教えるようにしているため)
        task.AddRequest<LoginbonusCheckRequest, LoginBonusResultModel>(null, false);

        //祝初クリアユニットのボーナスの取得チェック
        task.AddRequest<HomeBattlePartnerBonusRequest, BattlePartnerBonusModel>(null, false);

		//進行中バトルの確認
        task.AddRequest<BattleInquirePendingBattleRequest, PendingBattleModel>(OnRecievePendingBattle, false);

		//複数商品取得
        task.AddRequest<ShopGetPloductListRequest, ProductListDataModel>(null, false);

        //同時に送る
        task.Enqueue(PageSwitchManager.Effect.PretaskNone);

    }
	private void OnFinishLogin(){
		// Receive events are reset before the switch, and the page reopens with a new
		// LoginPagePretask using the default forceLoad of true.
		Singleton<ConnectionTaskManager>.Instance.ResetReceiveEvent();
		//タイトル画面に
		Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "login_page", PageSwitchManager.Effect.Loading, new LoginPagePretask());
	}

    //進行中バトルの結果確認をおこなったあと
    private void OnRecievePendingBattle(PendingBattleModel model) {
        // A battleId of 0 or below means there is no pending battle, so nothing more is requested.
        if (model != null && model.battleId > 0) {
            GroupConnectionTask task = new GroupConnectionTask();

            task.AddRequest<BattleIdsInfoRequest, BattleIdsInfoModel>(OnRecieveBattleIdsInfo, false).SetBattleId(model.battleId);

            //同時に送る
            task.Enqueue(PageSwitchManager.Effect.PretaskNone);
        }
    }

    //バトル情報が取れた後
    private void OnRecieveBattleIdsInfo(BattleIdsInfoModel model) {
        if (model != null) {
            GroupConnectionTask task = new GroupConnectionTask();

            //画像使わないけど、開いたらエラーとかいろいろとめんどうなので・・・
            if (Singleton<DataBase>.Instance.GetModel<LoadingTipsModel>() != null){
                Singleton<DataBase>.Instance.DeleteModel<LoadingTipsModel>();
            }

            // The integer battleType is cast to BattleType and sent with questId and questStep as
            // the tips request parameters.
            task.AddRequest<LoadingTipsRequest, LoadingTipsModel>(OnRecieveTipsData, false).SetParam((BattleType)model.battleType, model.questId, model.questStep);

            //同時に送る
            task.Enqueue(PageSwitchManager.Effect.PretaskNone);
        }
    }

    //ローディング画像の取得が取れた後
    private void OnRecieveTipsData(LoadingTipsModel model) {
        if (model != null){
            List<string> textureList = new List<string>();
            // The image name gets a .jpg suffix, so an imageName of abc is requested as abc.jpg.
            textureList.Add(model.imageName + ".jpg");

            AddTextureList("loading/tips", textureList, true);
        }
    }

    // フィールド情報
    private void onReceiveFieldSummary(FieldSummaryModel[] model) {
        List<string> textureList = new List<string>();
        // Only active entries with a non-empty img add a texture, each with .png appended.
        foreach (FieldSummaryModel fieldModel in model) {
            if (fieldModel.active) {
                // フィールドボタンのテクスチャ
                if (!string.IsNullOrEmpty(fieldModel.img)) {
                    textureList.Add(fieldModel.img + ".png");
                }
            }
        }

        AddTextureList("field", textureList, false);
    }


}
