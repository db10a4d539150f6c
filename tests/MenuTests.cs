using System;
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void PlayerInfoSavesNameAndCommentThroughItsButtons()
	{
		TestGame.Switch("menu_top_page", new MenuPagePretask());
		Assert.NotNull(TestGame.Model<MenuDataModel>());
		TestGame.Switch("menu_playerinfo_page", new MenuPlayerinfoPagePretask(false, 0));
		Assert.False(TestGame.Model<MenuPlayerinfoModel>().otherPlayerInfo);
		MenuPlayerinfoPageController page = TestGame.Prefab<MenuPlayerinfoPageController>();
		UserDataModel before = TestGame.ReadUser();
		string name = before.name == "Bob" ? "Carol" : "Bob", comment = before.comment + "!";

		page.OnChangeButtonClicked();
		page.UserNameInputLabel.text = name;
		page.OnConfirmButtonClicked();
		Assert.True(TestGame.Run(() => page.UserNameLabel.text == name));
		page.OnChangeCommentButtonClicked();
		page.UserCommentInputLabel.text = comment;
		page.OnCommentConfirmButtonClicked();
		Assert.True(TestGame.Run(() => page.CommentLabel.text == comment));
		Assert.Equal(name, TestGame.Model<UserDataModel>().name);
		UserDataModel after = TestGame.ReadUser();
		Assert.Equal(new[] { name, comment }, new[] { after.name, after.comment });

		// A name over ten characters is refused; the error popup shows the server's message.
		page.OnCancelButtonClicked();
		page.OnChangeButtonClicked();
		page.UserNameInputLabel.text = "ABCDEFGHIJKL";
		page.OnConfirmButtonClicked();
		Assert.True(TestGame.Run(() => page.ReturnPopup.activeSelf));
		Assert.NotEmpty(page.ReturnPopupLabel.text);
		Assert.Equal(name, TestGame.ReadUser().name);
		UnityEngine.Object.Destroy(page.gameObject);
	}

	[Fact]
	public void SerialCodeGoesToThePresentBoxOnceAndAWrongOneIsRefused()
	{
		// The page lists the events; its pull-down opens the form page, whose search switches back with the loading overlay and hands the chosen event over.
		MenuSerialCodePageController page = TestGame.SerialCodePage();
		Assert.Contains(TestGame.Model<SerialEventDataModel[]>()[0].eventName, page.ScheduleLabel.text);

		int before = TestGame.PresentBox().presentList.Length;
		string code = "GIFT" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
		// Accepted once; used again or unknown, the same error popup.
		string[] entered = { code, code, "NOPE1234" }, titles = { "認証成功", "エラー", "エラー" };
		for (int i = 0; i < entered.Length; i++) {
			page.SerialCodeInput.text = entered[i];
			page.PopupWindow.SetActive(false);
			page.OnSubmitSerialCodeButtonClicked();
			Assert.True(TestGame.Run(() => page.PopupWindow.activeSelf));
			Assert.Equal(titles[i], page.TitleLabel.text);
		}
		Assert.Equal("シリアルコードに誤りがあるか\n既に受け取りされています", page.BodyLabel.text);
		Assert.Equal(before + 1, TestGame.PresentBox().presentList.Length);
		Assert.Contains(TestGame.PresentBox().presentList, p => p.message.Contains(code));
		UnityEngine.Object.Destroy(page.transform.parent.gameObject);
	}

	[Fact]
	public void MigrationIdPublishedWithAPasswordIsEnteredWithIt()
	{
		TestGame.Switch("menu_migration_publication_page", new MenuMigrationPublicationPretask());
		MenuMigrationPublicationPageController publication = TestGame.Prefab<MenuMigrationPublicationPageController>();
		Assert.True(publication.PWWindow.activeSelf);
		// A password not of four digits is refused; the enter page takes only the one set.
		foreach (string pw in new[] { "12345", "4321" }) {
			publication.InputPWLabel.text = publication.InputRePWLabel.text = pw;
			publication.OnPublicationButtonClicked();
			publication.OnOKButtonClicked();
			Assert.True(TestGame.Run(() => publication.InfoPopup.activeSelf || publication.IDWindow.activeSelf));
		}
		Assert.Equal("パスワードは4文字の半角数字で入力してください。", publication.InfoHint.text);
		Assert.True(publication.IDWindow.activeSelf);
		string id = publication.IDLabel.text;
		Assert.Equal(id, TestGame.Model<MigrationInfoModel>().migrationData.migrationId);

		TestGame.Switch("menu_migration_enter_page", new MenuMigrationPublicationPretask());
		MenuMigrationEnterPageController enter = TestGame.Prefab<MenuMigrationEnterPageController>();
		foreach (string pw in new[] { "1111", "4321" }) {
			enter.InputIDLabel.text = id;
			enter.InputPWLabel.text = pw;
			enter.InfoHint.text = string.Empty;
			enter.OnStartButtonClicked();
			Assert.True(enter.OptionPopup.activeSelf);
			enter.OnOKButtonClicked();
			Assert.True(TestGame.Run(() => enter.InfoHint.text != string.Empty));
			Assert.Equal(pw == "4321", enter.InfoTitleLabel.text == "引き継ぎ完了");
		}
		UnityEngine.Object.Destroy(publication.gameObject);
		UnityEngine.Object.Destroy(enter.gameObject);
	}

	[Fact]
	public void SoundVolumeIsSavedAndReadBackThroughPlayerPrefs()
	{
		TestGame.Switch("menu_setting_page", new MenuSettingPagePretask());
		MenuSettingPageController page = TestGame.Prefab<MenuSettingPageController>();
		float volume = page.BgmSlider.value > 0.5f ? 0.25f : 0.75f;
		page.BgmSlider.value = volume;
		page.SaveBgmVolumeSetting();
		Assert.Equal(volume, Singleton<SoundManager>.Instance.VOLUME.BGM);
		Assert.Equal(volume, PlayerPrefs.GetFloat("bgm_value"));
		UnityEngine.Object.Destroy(page.gameObject);
		Assert.Equal(volume, TestGame.Prefab<MenuSettingPageController>().BgmSlider.value);
		// The test voice's bundle the page's pretask reserved is loaded.
		Assert.NotNull(AssetbundleListModel.GetAssetbundleModel("se", "se_50001_hero_Main").Assetbundle);
	}

	[Fact]
	public void TutorialConversationGoesOnByTapsToItsBlocksEndAndTheNameInputSavesTheName()
	{
		TestGame.Start();
		Assert.False(TutorialManager.inTutorial);
		// The title resumes a tutorial user at the saved step through the scene's TutorialDebugMode.
		TutorialDebugMode debug = UnityEngine.Object.FindObjectOfType<TutorialDebugMode>();
		TutorialManager.inTutorial = true;
		ConversationPageController talk = null;
		TutorialStoryPageController page = null;
		string name = TestGame.ReadUser().name == "Noa" ? "Kai" : "Noa";
		try {
			debug.StartFrom = TutorialDebugMode.TutorialStep.Step4;
			debug.StartTutorial();
			Assert.True(TestGame.Run(() => !Singleton<PageSwitchManager>.Instance.IsPageSwitching() && TestGame.Model<SerifListModel>()?.GetSerifId() == 1));

			// A line a tap (the first tap finishes the typing) from the resumed line to its block's end, which opens the name input.
			Singleton<DataBase>.Instance.DeleteModel<StoryMstModel>();
			talk = TestGame.Prefab<ConversationPageController>(p => p.Icon.AddComponent<TweenScale>());
			var shown = new System.Collections.Generic.List<int>();
			Assert.True(TestGame.Run(() => {
				if (shown.Count == 0 || shown[shown.Count - 1] != talk.currentOrder) shown.Add(talk.currentOrder);
				if (talk.NGUICamera.eventReceiverMask != 1 << Config.LAYER_NONE) talk.OnFrameButtonClicked();
				return FooterMenuRuntimeModel.Get().PageName == "tutorial_story_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching();
			}));
			Assert.Equal(System.Linq.Enumerable.Range(18, 8), shown);
			Assert.NotNull(TextureListModel.GetTextureModel("unit/full", "50001.png").Texture);

			page = TestGame.Prefab<TutorialStoryPageController>();
			page.LabelName.text = name;
			page.OnConfirmButtonClicked();
			page.OnButtonYesClicked(page.ButtonYes);
			Assert.True(TestGame.Run(() => { UserDataModel read = TestGame.ReadUser(); return read.name == name && read.tutorialStep == 4; }));
			Assert.True(TutorialManager.inTutorial);
		} finally {
			if (talk != null) UnityEngine.Object.Destroy(talk.gameObject);
			if (page != null) UnityEngine.Object.Destroy(page.gameObject);
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.LastStepEnd);
		}
		Assert.False(TutorialManager.inTutorial);
		Assert.True(TestGame.Run(() => TestGame.ReadUser().tutorialStep > TutorialManager.lastStep));
	}

	[Fact]
	public void TutorialResumedAtABattleStepGetsThatBattlesData()
	{
		TestGame.Start();
		TutorialDebugMode debug = UnityEngine.Object.FindObjectOfType<TutorialDebugMode>();
		var pages = Singleton<PageSwitchManager>.Instance;
		try {
			// The title resumes steps 3, 6, 9 and 12 in the battle scene with the tutorial battle's own pretask.
			foreach (int step in new[] { 3, 6, 9, 12 }) {
				int quest = 90001 + Array.IndexOf(new[] { 3, 6, 9, 12 }, step);
				Singleton<DataBase>.Instance.DeleteModel<BattleDataModel>();
				TutorialManager.inTutorial = true;
				debug.StartFrom = (TutorialDebugMode.TutorialStep)step;
				debug.StartTutorial();
				Assert.True(TestGame.Run(() => GameObject.Find("battle_scene") != null && !pages.IsPageSwitching() && TestGame.Model<BattleDataModel>() != null));
				BattleDataModel battle = TestGame.Model<BattleDataModel>();
				Assert.Equal(new[] { quest, 1 }, new[] { battle.questId, battle.questStepId });
				Assert.NotEmpty(battle.wave);
			}
		} finally {
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.LastStepEnd);
			pages.SwitchScene("main_scene", "home_page", PageSwitchManager.Effect.Loading, new HomePagePretask(true));
			Assert.True(TestGame.Run(() => GameObject.Find("main_scene") != null && !pages.IsPageSwitching()));
		}
	}

	[Fact]
	public void BackgroundTexturesAreDownloadedWithProgressAndCached()
	{
		TestGame.Start();
		string cached = FileManager.GetPersistentDataPath(TextureModel.GetLocalPath("atlas", "home_page_parts.png"));
		if (System.IO.File.Exists(cached)) System.IO.File.Delete(cached);
		var download = new BackgroundDownloadManager();
		download.Start();
		Assert.False(download.Completed);
		bool finished = false;
		download.OpenDialog(() => finished = true);
		Assert.True(TestGame.Run(() => finished));
		Assert.Equal(download.getNumRequests(), download.getNumCompletes());
		NetUIProgressController progress = Singleton<PageSwitchManager>.Instance.DownloadUI.GetComponent<NetUIProgressController>();
		Assert.Equal(350f, progress.ClippingPanel.clipRange.w);
		Assert.True(System.IO.File.Exists(cached));
		Assert.StartsWith("file://", TextureListModel.ReserveLoad("atlas", "home_page_parts.png").GetLoadUrl());
	}

	[Fact]
	public void HelpOpensTheServersPageInTheWebView()
	{
		TestGame.Switch("menu_top_page", new MenuPagePretask());
		MenuTopPageController page = TestGame.Prefab<MenuTopPageController>();
		EngineLoop.RunFrame();
		page.OnHelpButtonClicked();
		EngineLoop.RunFrame();
		WebViewObject view = page.NetUICon.WebviewUI.GetComponent<WebviewLoader>().DefaultWebviewObject.GetComponent<WebViewObject>();
		Assert.Equal(Environment.GetEnvironmentVariable("GAME_SERVER_URL") + "/help/", view.Url);
		Assert.True(view.Visibility);
		Assert.Equal(WebviewConfig.MENU_HELP_TEXT, page.NetUICon.WebviewUI.GetComponent<WebviewUIController>().LabelTitle.text);
		page.NetUICon.WebviewUI.GetComponent<WebviewUIController>().OnCloseButtonClicked();
		Assert.False(page.NetUICon.WebviewUI.activeSelf);
		UnityEngine.Object.Destroy(page.gameObject);
	}

	[Fact]
	public void InvitationFromTheMenuGivesStonesOnceThroughThePresentBox()
	{
		TestGame.Switch("menu_top_page", new MenuPagePretask());
		MenuTopPageController top = TestGame.Prefab<MenuTopPageController>();
		Assert.True(top.IsInviteEnabled());
		Assert.Equal("招待", top.PresentButtonLabel.text);
		UnityEngine.Object.Destroy(top.gameObject);

		TestGame.Switch("menu_invitation_page", new MenuInvitationPagePretask());
		MenuInvitationPageController page = TestGame.Prefab<MenuInvitationPageController>();
		string own = TestGame.Model<InviteDataModel>().inviteId;
		Assert.Contains(own, page.IDLabel.text);
		int before = TestGame.PresentBox().presentList.Length;
		// One's own id is refused; a friend's is taken once.
		string[] entered = { own, "2", "2" }, titles = { "認証エラー", "認証成功", "認証エラー" };
		for (int i = 0; i < entered.Length; i++) {
			page.ClosePopupWindow();
			page.OnInviteIdButtonClicked();
			page.InputLabel.text = entered[i];
			page.ConfirmIDEntryPopupWindow();
			Assert.True(TestGame.Run(() => page.PopupWindow.activeSelf));
			Assert.Equal(titles[i], page.TitleLabel.text);
		}
		Assert.Equal(before + 1, TestGame.PresentBox().presentList.Length);
		Assert.StartsWith("Summon stone", page.InviteReceivedItemLabel.text);

		// Inviting on Twitter, confirmed in the popup: the tweet's result (this device has no account) comes back to this page.
		page.ClosePopupWindow();
		TestGame.Click(page.TwitterButton);
		Assert.Equal("Twitter投稿確認", page.TitleLabel.text);
		TestGame.Click(page.PopupWindowButton.RightOKButton);
		Assert.True(TestGame.Run(() => page.PopupWindow.activeSelf && page.BodyLabel.text == "Twitterへの投稿が失敗しました。"));
		UnityEngine.Object.Destroy(page.gameObject);
	}

	[Fact]
	public void StaminaNotificationIsSetForTheFullRecoveryTime()
	{
		TestGame.Start();
		var device = AndroidStandIn.UnityPlayer.currentActivity;
		LocalNotificationUtility.SetStaminaNotification(12);
		// 12 points at one per 300 seconds: full in an hour; the window ends one interval later.
		long full = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds + 3600;
		var set = (System.Collections.Generic.Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(device.LocalNotifications["cross_hp_max"]);
		Assert.InRange(Convert.ToInt64(set["end"]), full + 299, full + 301);

		// The refill that the quest selection page offers for a step the stamina does not cover fills it for a stone, and drops the notice.
		UserDataModel user = TestGame.Server.User;
		user.stamina = 0;
		user.coin = Math.Max(user.coin, 1);
		int coin = user.coin;
		TestGame.Switch("quest_selection_page", new QuestSelectionPagePretask(1));
		QuestSelectionPageController page = TestGame.QuestPage();
		TestGame.Click(TestGame.QuestSteps(page)[0].gameObject);
		Assert.Equal("体力が不足しています", page.EnergyTitleLabel.text);
		TestGame.Click(page.EnergyYesButton);
		Assert.True(TestGame.Run(() => page.EnergyTitleLabel.text == "体力回復"));
		Assert.False(device.LocalNotifications.ContainsKey("cross_hp_max"));
		Assert.Equal(new[] { user.staminaMax, coin - 1 }, new[] { user.stamina, user.coin });
		UnityEngine.Object.Destroy(page.gameObject);
	}
}
