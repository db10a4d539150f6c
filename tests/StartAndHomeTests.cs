using System.Linq;
using UnityEngine;
using Xunit;

public class StartAndHomeTests
{
	static PageSwitchManager Pages => Singleton<PageSwitchManager>.Instance;
	static NetUIErrorController ErrorDialog => Pages.ErrorUI.GetComponent<NetUIErrorController>();

	// The page the last finished switch landed on, as the footer reads it.
	static string Page => FooterMenuRuntimeModel.Get().PageName;

	// Waits until a re-login (the error dialog's or the maintenance page's button) has reopened the title page.
	static void BackToTitle()
	{
		Assert.True(TestGame.Run(() => Page == "login_page" && !Pages.IsPageSwitching() && TestGame.Model<UserDataModel>() != null));
	}

	static bool Landed(string page) => TestGame.Run(() => Page == page && !Pages.IsPageSwitching());

	[Fact]
	public void TitleButtonsOpenTheMigrationAndAgreementPagesWhichReturnAndLoginOpensTheHomePage()
	{
		TestGame.Start();
		// The title as its prefab holds it shows the player's invitation id.
		LoginPageController title = TestGame.Prefab<LoginPageController>(t => t.OpeningCI.AddComponent<Animation>());
		Assert.Equal(TestGame.Model<UserDataModel>().inviteId, title.InviteIDLabel.text);

		// Continue opens the data migration entry with its migration data, as from the title (its return shown, not the menu's publish link).
		MenuMigrationEnterPageController.IS_FROM_TOP_PAGE = false;
		Singleton<DataBase>.Instance.DeleteModel<MigrationInfoModel>();
		TestGame.Click(title.ContinueButton);
		Assert.True(Landed("menu_migration_enter_page"));
		Assert.NotNull(TestGame.Model<MigrationInfoModel>());
		MenuMigrationEnterPageController enter = TestGame.Prefab<MenuMigrationEnterPageController>();
		Assert.False(enter.PubPageButton.activeSelf);
		TestGame.Click(enter.ReturnButton);
		BackToTitle();

		// The agreement link opens the agreement page with its return button, back to the title.
		TestGame.Click(title.ToAgreementPageButton);
		Assert.True(Landed("menu_agreement_page"));
		MenuAgreementPageController agreement = TestGame.Prefab<MenuAgreementPageController>();
		Assert.True(agreement.ReturnButton.activeSelf);
		TestGame.Click(agreement.ReturnButton);
		BackToTitle();

		// Login (a battle another test left pending is not this one's) opens the home page with its data.
		Singleton<DataBase>.Instance.DeleteModel<PendingBattleModel>();
		Singleton<DataBase>.Instance.DeleteModel<HomeDataModel>();
		TestGame.Click(title.LoginButton);
		Assert.True(Landed("home_page"));
		Assert.NotNull(TestGame.Model<HomeDataModel>());
		foreach (Component page in new Component[] { title, enter, agreement }) Object.Destroy(page.gameObject);
	}

	[Fact]
	public void UserAgreementRefusedOnlyGoesBackAndAcceptedIsKeptAndOpensTheTitle()
	{
		TestGame.Start();
		PlayerPrefs.DeleteKey("UserAgreement");
		UserAgreementPageController page = TestGame.Prefab<UserAgreementPageController>(p => p.transform.parent = new GameObject("user_agreement_page").transform);
		TestGame.Click(page.RefuseButton);
		Assert.True(page.PopupReturnButton.activeSelf);
		Assert.False(page.PopupYesButton.activeSelf);
		TestGame.Click(page.PopupReturnButton);
		Assert.False(page.AgreementWindow.activeSelf);

		TestGame.Click(page.AcceptButton);
		Assert.True(page.AgreementWindow.activeSelf);
		Singleton<DataBase>.Instance.DeleteModel<UserDataModel>();
		TestGame.Click(page.PopupYesButton);
		Assert.Equal(1, PlayerPrefs.GetInt("UserAgreement"));
		BackToTitle();
		Object.Destroy(page.transform.parent.gameObject);
	}

	// The home page as its prefab holds it (its banner row, badges, appearing animations and ranking result rows), shown.
	static HomePageController HomePage() => TestGame.Prefab<HomePageController>(h => {
		h.NGUICamera.gameObject.AddComponent<Camera>();
		h.RankProgressBar.AddComponent<UISlider>();
		h.StaminaProgressBar.AddComponent<UISlider>();
		h.BannerGrid.AddComponent<UIGrid>();
		GameObject infoBadge = new GameObject("InfoBadge");
		infoBadge.transform.parent = h.transform;
		h.LabelInfo.transform.parent = infoBadge.transform;
		foreach (GameObject bubble in new[] { h.BubblePresent, h.BubblePentagram }) new GameObject("Label").AddComponent<UILabel>().transform.parent = bubble.transform;
		h.BannerGrid.transform.parent = h.BannerContainer.AddComponent<UIDraggablePanel>().transform;
		h.BannerContainer.AddComponent<SelectorPanel>();
		var appear = new[] { (h.PresentButton, "present"), (h.InfoButton, "info"), (h.PentaButton, "mission"), (h.MissionButton, "penta"), (h.BannerContainer, "banner"), (h.MiddleButton, "middle"), (h.Header, "header") };
		foreach (var (part, name) in appear) part.AddComponent<Animation>().AddClip(new AnimationClip(), "homepage" + name + "buttonin");
		new GameObject("Banner").AddComponent<UITexture>().transform.parent = h.EventBannerBase.transform;
		new GameObject("bg").transform.parent = h.EventBannerBase.transform;
		foreach (HomePageController.CompetitionRanking ranking in new[] { h.competitionRanking, h.competitionEventRanking }) {
			TestGame.Child(ranking.rankBase, "RankingIcon", typeof(UISprite));
			foreach (string label in new[] { "RankingLabel", "User_Name", "Range_Label", "Total_Range_Label" }) TestGame.Child(ranking.rankBase, label, typeof(UILabel));
			TestGame.Child(ranking.rankBase, "UnitBase");
		}
	});

	[Fact]
	public void FooterHomeButtonOpensTheHomePageWithItsModels()
	{
		TestGame.Start();
		FooterMenuPageController footer = TestGame.Prefab<FooterMenuPageController>(wake: false);
		Singleton<DataBase>.Instance.DeleteModel<HomeDataModel>();

		footer.OnHomeButtonClicked();

		Assert.True(TestGame.Run(() => Page == "home_page" && !Pages.IsPageSwitching()));
		Assert.Equal(1, TestGame.Model<UserDataModel>().uid);
		Assert.NotNull(TestGame.Model<HomeDataModel>());
		Assert.NotNull(TestGame.Model<BannerInfoModel[]>());
		Assert.NotNull(TestGame.Model<CompetitionHomeRankingModel>().rankingData);
		Assert.NotNull(TestGame.Model<EventQuestGetRankingRewardModel[]>());
		Assert.NotEmpty(TestGame.Model<FieldSummaryModel[]>());
		Assert.NotNull(TestGame.Model<NextStoryDataModel>());
		Assert.False(footer.PrefabRoot.activeSelf);
		UnityEngine.Object.Destroy(footer.gameObject);

		// A ranking reward read with the home data (as the server's event sends it).
		EventQuestGetRankingRewardModel reward = ScriptableObject.CreateInstance<EventQuestGetRankingRewardModel>();
		reward.questName = "Ranking event";
		Singleton<DataBase>.Instance.SetModel(new[] { reward });

		// The home page as its prefab holds it shows the served banners of its kinds, each with its image, in the banner row.
		HomePageController home = HomePage();
		UITexture[] banners = home.BannerGrid.GetComponentsInChildren<UITexture>();
		Assert.NotEmpty(banners);
		Assert.All(banners, b => Assert.NotNull(b.mainTexture));
		Assert.True(home.BannerContainer.activeSelf);

		// The reward's popup shows once: closed, it does not come back when the page is shown again.
		Assert.Contains("Ranking event", home.GetRankingRewardLabel.text);
		TestGame.Click(home.GetRankingRewardOkBtn);
		home.gameObject.SetActive(false);
		home.gameObject.SetActive(true);
		Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
		Assert.False(home.GetRankingRewardPopup.activeSelf);
		UnityEngine.Object.Destroy(home.gameObject);
	}

	[Fact]
	public void FooterStoryButtonOpensTheNextStorysArea()
	{
		TestGame.Switch("footer_menu_page", new FooterMenuPagePretask());
		NextStoryDataModel next = TestGame.Model<NextStoryDataModel>();
		FooterMenuPageController footer = TestGame.FooterPage();

		// The quest submenu opens; the Story button is registered when the shortcut is on, and opens the next story's field and world.
		footer.SetQuestSubMenuButtonStatus();
		GameObject story = footer.QuestButtonArray[(int)FooterMenuUtility.QuestButtonType.Story];
		Assert.True(TestGame.Run(() => story.GetComponent<UICustomButtonMessage>() != null));
		Singleton<DataBase>.Instance.DeleteModel<AreaMapDataModel[]>();
		story.SendMessage("OnClick");
		Assert.True(TestGame.Run(() => Page == "area_page" && !Pages.IsPageSwitching()));
		Assert.Equal(new[] { next.nextStoryFieldId, next.nextStoryWorldId }, new[] { BattleSelectedModel.Get().fieldId, BattleSelectedModel.Get().worldId });
		Assert.Contains(TestGame.Model<AreaMapDataModel[]>(), a => a.fieldId == next.nextStoryFieldId && a.worldId == next.nextStoryWorldId);
		UnityEngine.Object.Destroy(footer.transform.root.gameObject);
	}

	[Fact]
	public void LoginBonusComesOncePerDayAndTheHomePageOpensItsList()
	{
		TestGame.Switch("home_page", new HomePagePretask(true));
		int presents = TestGame.PresentCount();
		Singleton<DataBase>.Instance.DeleteModel<LoginBonusResultModel>();
		TestGame.Server.DaysLater++;

		// The home page's own check: a new day brings the next step, sent to the present box; the home page shown again opens its list.
		HomePageController home = HomePage();
		Assert.True(TestGame.Run(() => !Pages.IsPageSwitching() && TestGame.Model<LoginBonusResultModel>() != null));
		LoginBonusResultModel bonus = TestGame.Model<LoginBonusResultModel>();
		Assert.Equal(7, bonus.loginBonusList.Length);
		Assert.Contains(bonus.loginBonusToday.step, bonus.loginBonusList.Select(b => b.step));
		Assert.Equal(presents + 1, TestGame.PresentCount());
		Singleton<DataBase>.Instance.DeleteModel<TextureListModel>();
		home.gameObject.SetActive(false);
		home.gameObject.SetActive(true);
		Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
		Assert.NotNull(TextureListModel.GetTextureModel("atlas", "login_bonus_parts.png"));

		// The list as its prefab holds it plays up to today's stamp; a touch plays today's detail, and OK closes it for the news.
		UIAtlas atlas = new GameObject("Atlas").AddComponent<UIAtlas>();
		LoginBonusListPageController list = TestGame.Prefab<LoginBonusListPageController>(l => {
			foreach (string part in new[] { "Sprite_Next_Bonus/Label_Reward_Name", "Sprite_Next_Bonus/Sprite_Bonus_Bg", "Sprite_Next_Bonus/Sprite_Bonus_Step" })
				TestGame.Child(l.Page, part, typeof(UILabel), typeof(UISprite));
			foreach (LoginBonusMstModel step in bonus.loginBonusList)
				TestGame.Child(l.Page, "Sprite_Item_Bg/Sprite_" + step.step + "_Item/Sprite_Days", typeof(UISprite)).transform.parent.gameObject.AddComponent<UISprite>();
			foreach (UISprite sprite in l.GetComponentsInChildren<UISprite>(true)) sprite.atlas = atlas;
			Animation anim = l.BonusAnimParent.AddComponent<Animation>();
			anim.clip = new AnimationClip { name = "sort_panel_loginB", length = 30 };
			anim.AddClip(anim.clip, anim.clip.name);
		});
		Animation bonusAnim = list.BonusAnimParent.GetComponent<Animation>();
		Assert.True(TestGame.Run(() => bonusAnim.isPlaying));
		Assert.True(TestGame.Run(() => !bonusAnim.isPlaying));
		TestGame.Click(list.TouchScreenButton);
		Assert.True(bonusAnim.isPlaying);
		Assert.True(TestGame.Run(() => !bonusAnim.isPlaying, 5));
		TestGame.Click(list.TouchOKButton);
		Assert.True(bonus.processed);
		Object.Destroy(list.gameObject);

		// The same day again: nothing.
		home.gameObject.SetActive(false);
		home.gameObject.SetActive(true);
		Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
		Assert.Null(TestGame.Model<LoginBonusResultModel>());
		Assert.Equal(presents + 1, TestGame.PresentCount());
		Object.Destroy(home.gameObject);
		Object.Destroy(atlas.gameObject);
	}

	[Fact]
	public void VersionUpTurnsTheSwitchToTheVersionUpPageAndABanStopsItWithTheBanDialog()
	{
		TestGame.Start();
		UserDataModel user = TestGame.Server.User;
		try {
			user.appVersion = new AppVersionModel { isNeedUpdate = true, latestVersion = "1.8.0", storeUrl = "market://details", rewardNum = 15 };
			TestGame.Switch("home_page", new HomePagePretask(true));
			Assert.Equal("version_up_page", Page);
			Assert.True(PageSwitchManager.IsAppVersionUp());
			// The version up page as its prefab holds it shows the served reward in its two digits.
			VersionUpPageController versionUp = TestGame.Prefab<VersionUpPageController>(p => p.transform.parent = new GameObject("version_up_page").transform);
			Assert.Equal(new[] { "1", "5" }, new[] { versionUp.RewardNum.num10.spriteName, versionUp.RewardNum.num01.spriteName });
			Object.Destroy(versionUp.transform.parent.gameObject);
			user.appVersion = null;

			// Old requests are no longer sent; the title's pretask drops the user record and fetches it again.
			TestGame.Switch("login_page", new LoginPagePretask(true));
			Assert.False(PageSwitchManager.IsAppVersionUp());

			user.banUserData = new BanUserDataModel { uid = user.uid, banType = BanUserDataModel.BAN_TYPE_TEMPORARY_FREEZE, customMessage = string.Empty };
			Pages.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask(true));
			Assert.True(TestGame.Run(() => Pages.ErrorUI.activeSelf));
			Assert.Equal(NetUIErrorController.ERROR_TEMPORARY_FREEZE, ErrorDialog.ErrorNo);
			Assert.False(Pages.IsPageSwitching());

			// A scene switch home (as the battle pages return) stops the same way.
			Pages.ErrorUI.SetActive(false);
			Pages.SwitchScene("main_scene", "home_page", PageSwitchManager.Effect.Loading, new HomePagePretask(true));
			Assert.True(TestGame.Run(() => Pages.ErrorUI.activeSelf));
			Assert.Equal(NetUIErrorController.ERROR_TEMPORARY_FREEZE, ErrorDialog.ErrorNo);
			Assert.False(Pages.IsPageSwitching());
		} finally {
			user.appVersion = null;
			user.banUserData = null;
		}
		Pages.ErrorUI.SetActive(false);
		TestGame.Switch("login_page", new LoginPagePretask(true));
		Assert.False(Pages.IsBanUser());
	}

	[Fact]
	public void NetworkErrorOffersRetryWhichFinishesTheSwitchOrReturnToTheTitle()
	{
		TestGame.Start();
		bool finished = false;
		TestGame.Server.Down = true;
		try {
			Pages.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask(true), () => finished = true);
			Assert.True(TestGame.Run(() => Pages.ErrorUI.activeSelf));
			Assert.Equal(NetUIErrorController.ERROR_RETRY, ErrorDialog.ErrorNo);
		} finally {
			TestGame.Server.Down = false;
		}
		ErrorDialog.OnRetryButtonClicked();
		Assert.True(TestGame.Run(() => finished && !Pages.IsPageSwitching()));
		Assert.False(Pages.ErrorUI.activeSelf);
		Assert.Equal("home_page", Page);
		Assert.NotNull(TestGame.Model<HomeDataModel>());

		// The dialog's other button signs in again and reopens the title.
		TestGame.Server.Down = true;
		try {
			Pages.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask(true));
			Assert.True(TestGame.Run(() => Pages.ErrorUI.activeSelf));
		} finally {
			TestGame.Server.Down = false;
		}
		ErrorDialog.OnReloginButtonClicked();
		BackToTitle();
		Assert.False(Pages.ErrorUI.activeSelf);
	}

	[Fact]
	public void MaintenanceTurnsTheSwitchToTheMaintenancePageAndReloadReturnsToTheTitle()
	{
		TestGame.Start();
		TestGame.Server.Maintenance = new MaintenanceModel { title = "Maintenance", message = "Back soon", dispStartTime = "12:00", dispEndTime = "15:00", bgm = string.Empty, daldatraApps = new DaldatraAppsModel[0] };
		try {
			TestGame.Switch("home_page", new HomePagePretask(true));
			Assert.Equal("maintenance_page", Page);
			Assert.Equal("Back soon", TestGame.Model<MaintenanceModel>().message);
			Assert.True(Pages.isViewMaintenance);
		} finally {
			TestGame.Server.Maintenance = null;
		}

		TestGame.Prefab<MaintenanceController>(wake: false).OnReloadButtonClicked();

		BackToTitle();
		Assert.False(Pages.isMaintenance);
	}

	[Fact]
	public void LoginSampleScreensButtonSignsInThroughThePluginAndTheHudsRetrySignsInAgain()
	{
		TestGame.Start();
		bool signedIn = false;
		Singleton<LoginManager>.Instance.AddLoginOnFinishCallBack(() => signedIn = true);
		GameObject sample = new GameObject("LoginSamplePage", typeof(LoginSamplePage));
		GUI.Press("LoginAndRegister");
		Assert.True(TestGame.Run(() => signedIn, 5));
		Object.Destroy(sample);

		// The sample HUD's error dialog (the plug-in's retry message) shows Retry after its countdown, which signs in again.
		signedIn = false;
		Singleton<LoginManager>.Instance.AddLoginOnFinishCallBack(() => signedIn = true);
		GameObject hud = new GameObject("HUD_LoginRegisterButton", typeof(LoginPlugin.HUD_LoginRegisterButton));
		hud.SendMessage("retry");
		Assert.True(TestGame.Run(() => { GUI.Press("Retry"); return signedIn; }, 5));
		Object.Destroy(hud);

		// Made the plug-in's UIController, as in its sample, the HUD's button signs in and its text shows the result: the device's id.
		var native = Object.FindObjectOfType<NativePlugin.NativeInterfacePlugin>();
		GameObject receiver = native.UIController;
		var sampleHud = new GameObject("HUD_LoginRegisterButton").AddComponent<LoginPlugin.HUD_LoginRegisterButton>();
		var shown = typeof(LoginPlugin.HUD_LoginRegisterButton).GetField("labelTextLoginResult", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		native.UIController = sampleHud.gameObject;
		try {
			GUI.Press("Native login/register");
			Assert.True(TestGame.Run(() => (string)shown.GetValue(sampleHud) == PlayerPrefs.GetString("device_uuid"), 5));
		} finally {
			native.UIController = receiver;
			Object.Destroy(sampleHud.gameObject);
		}
	}

	[Fact]
	public void ParticleTestListsTheSystemsUnderItParentsFirstAndShowsTheirStateEachFrame()
	{
		TestGame.Start();
		GameObject fx = new GameObject("fx");
		fx.SetActive(false);
		ParticleTest watcher = fx.AddComponent<ParticleTest>();
		ParticleSystem root = fx.AddComponent<ParticleSystem>();
		ParticleSystem spark = TestGame.Child(fx, "trail/spark", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		root.Play();
		spark.Play();
		spark.Pause();
		fx.SetActive(true);
		Assert.True(TestGame.Run(() => watcher.particlesData != null && watcher.particlesData.All(d => d.state != ParticleTest.State.Unknown), 5));
		Assert.Equal(new[] { "fx", "spark" }, watcher.particlesData.Select(d => d.name));
		Assert.Equal(new[] { ParticleTest.State.Playing, ParticleTest.State.Paused }, watcher.particlesData.Select(d => d.state).ToArray());
		Assert.True(watcher.particlesData[0].isAlive);

		root.Stop();
		Assert.True(TestGame.Run(() => watcher.particlesData[0].state == ParticleTest.State.Stopped, 5));
		Assert.False(watcher.particlesData[0].isAlive);
		Object.Destroy(fx);
	}
}
