using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StartAndHomeTests
{
	static PageSwitchManager Pages => Singleton<PageSwitchManager>.Instance;
	static NetUIErrorController ErrorDialog => Pages.ErrorUI.GetComponent<NetUIErrorController>();

	// The page the last finished switch landed on, as the footer reads it.
	static string Page => FooterMenuRuntimeModel.Get().PageName;

	// A controller of a page prefab (not held): created inactive, each unset object field given an object.
	static T Controller<T>() where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (f.FieldType == typeof(GameObject) && f.GetValue(c) == null) {
				GameObject part = new GameObject(f.Name);
				part.transform.parent = go.transform;
				f.SetValue(c, part);
			}
		}
		return c;
	}

	// Waits until a re-login (the error dialog's or the maintenance page's button) has reopened the title page.
	static void BackToTitle()
	{
		Assert.True(TestGame.Run(() => Page == "login_page" && !Pages.IsPageSwitching() && TestGame.Model<UserDataModel>() != null));
	}

	[Fact]
	public void TitleLoginButtonOpensTheHomePage()
	{
		TestGame.Start();
		Singleton<DataBase>.Instance.DeleteModel<HomeDataModel>();
		LoginPageController title = Controller<LoginPageController>();

		typeof(LoginPageController).GetMethod("OnLoginButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(title, null);

		Assert.True(TestGame.Run(() => Page == "home_page" && !Pages.IsPageSwitching()));
		Assert.NotNull(TestGame.Model<HomeDataModel>());
		UnityEngine.Object.Destroy(title.gameObject);
	}

	[Fact]
	public void FooterHomeButtonOpensTheHomePageWithItsModels()
	{
		TestGame.Start();
		FooterMenuPageController footer = Controller<FooterMenuPageController>();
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

		// The home page as its prefab holds it shows the served banners of its kinds, each with its image, in the banner row.
		HomePageController home = TestGame.Parts(Controller<HomePageController>());
		home.competitionRanking = new HomePageController.CompetitionRanking();
		home.competitionEventRanking = new HomePageController.CompetitionRanking();
		home.NGUICamera.gameObject.AddComponent<Camera>();
		home.PentaButton.AddComponent<UISprite>();
		home.RankProgressBar.AddComponent<UISlider>();
		home.StaminaProgressBar.AddComponent<UISlider>();
		home.BannerGrid.AddComponent<UIGrid>();
		GameObject infoBadge = new GameObject("InfoBadge");
		infoBadge.transform.parent = home.transform;
		home.LabelInfo.transform.parent = infoBadge.transform;
		foreach (GameObject bubble in new[] { home.BubblePresent, home.BubblePentagram }) new GameObject("Label").AddComponent<UILabel>().transform.parent = bubble.transform;
		home.BannerGrid.transform.parent = home.BannerContainer.AddComponent<UIDraggablePanel>().transform;
		var appear = new[] { (home.PresentButton, "present"), (home.InfoButton, "info"), (home.PentaButton, "mission"), (home.MissionButton, "penta"), (home.BannerContainer, "banner"), (home.MiddleButton, "middle"), (home.Header, "header") };
		foreach (var (part, name) in appear) part.AddComponent<Animation>().AddClip(new AnimationClip(), "homepage" + name + "buttonin");
		home.EventBannerBase.AddComponent<BoxCollider>();
		new GameObject("Banner").AddComponent<UITexture>().transform.parent = home.EventBannerBase.transform;
		new GameObject("bg").transform.parent = home.EventBannerBase.transform;
		home.gameObject.SetActive(true);
		UITexture[] banners = home.BannerGrid.GetComponentsInChildren<UITexture>();
		Assert.NotEmpty(banners);
		Assert.All(banners, b => Assert.NotNull(b.mainTexture));
		Assert.True(home.BannerContainer.activeSelf);
		UnityEngine.Object.Destroy(home.gameObject);
	}

	[Fact]
	public void FooterStoryButtonOpensTheNextStorysArea()
	{
		TestGame.Switch("footer_menu_page", new FooterMenuPagePretask());
		NextStoryDataModel next = TestGame.Model<NextStoryDataModel>();
		FooterMenuPageController footer = Controller<FooterMenuPageController>();
		GameObject[] Buttons(string name, int n) => Enumerable.Range(0, n).Select(i => { GameObject b = new GameObject(name + i); b.transform.parent = footer.transform; return b; }).ToArray();
		footer.FooterButtonArray = Buttons("Footer", 6);
		footer.UnitButtonArray = Buttons("Unit", 5);
		footer.QuestButtonArray = Buttons("Quest", 3);
		footer.OtherButtonArray = Buttons("Other", 5);
		new GameObject("Sprite_Event").transform.parent = footer.SummonButtonBubble.transform;
		footer.NGUICamera = footer.gameObject.AddComponent<UICamera>();
		footer.gameObject.AddComponent<Camera>();
		footer.EffectCamera = new GameObject("EffectCamera").AddComponent<Camera>();
		footer.EffectCamera.transform.parent = footer.transform;
		// The page holds the controller two levels down.
		footer.transform.parent = new GameObject("Anchor").transform;
		footer.transform.parent.parent = new GameObject("footer_menu_page").transform;
		footer.gameObject.SetActive(true);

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
		TestGame.Start();
		int presents = PresentCount();
		HomePageController home = Controller<HomePageController>();
		TestGame.Server.DaysLater++;

		// The check the title and the home page make: a new day brings the next step, sent to the present box.
		LoginBonusResultModel bonus = CheckLoginBonus();
		Assert.Equal(7, bonus.loginBonusList.Length);
		Assert.Contains(bonus.loginBonusToday.step, bonus.loginBonusList.Select(b => b.step));
		Assert.Equal(presents + 1, PresentCount());

		home.CheckLoginBonus();
		Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
		Assert.NotNull(TextureListModel.GetTextureModel("atlas", "login_bonus_parts.png"));
		home.OpenInfoPageAfterLoginBonus();
		Assert.True(bonus.processed);

		// The same day again: nothing.
		Assert.Null(CheckLoginBonus());
		Assert.Equal(presents + 1, PresentCount());
		UnityEngine.Object.Destroy(home.gameObject);
	}

	static LoginBonusResultModel CheckLoginBonus()
	{
		Singleton<DataBase>.Instance.DeleteModel<LoginBonusResultModel>();
		GroupConnectionTask.EnqueuedRequest<LoginbonusCheckRequest, LoginBonusResultModel>();
		Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
		return TestGame.Model<LoginBonusResultModel>();
	}

	static int PresentCount()
	{
		return TestGame.Call<HomeDataRes>(done => MsgPackDataAPI.CreateConnection<HomeDataRes>("/present/getCount/", done)).homeData.presentNumOnCircle;
	}

	[Fact]
	public void VersionUpTurnsTheSwitchToTheVersionUpPageAndABanStopsItWithTheBanDialog()
	{
		TestGame.Start();
		UserDataModel user = TestGame.Server.User;
		try {
			user.appVersion = new AppVersionModel { isNeedUpdate = true, latestVersion = "1.8.0", storeUrl = "market://details", rewardNum = 5 };
			TestGame.Switch("home_page", new HomePagePretask(true));
			Assert.Equal("version_up_page", Page);
			Assert.True(PageSwitchManager.IsAppVersionUp());
			user.appVersion = null;

			// Old requests are no longer sent; the title's pretask drops the user record and fetches it again.
			TestGame.Switch("login_page", new LoginPagePretask(true));
			Assert.False(PageSwitchManager.IsAppVersionUp());

			user.banUserData = new BanUserDataModel { uid = user.uid, banType = BanUserDataModel.BAN_TYPE_TEMPORARY_FREEZE, customMessage = string.Empty };
			Pages.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new HomePagePretask(true));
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

		Controller<MaintenanceController>().OnReloadButtonClicked();

		BackToTitle();
		Assert.False(Pages.isMaintenance);
	}

	[Fact]
	public void LoginSampleScreensButtonSignsInThroughThePlugin()
	{
		TestGame.Start();
		bool signedIn = false;
		Singleton<LoginManager>.Instance.AddLoginOnFinishCallBack(() => signedIn = true);
		GameObject sample = new GameObject("LoginSamplePage", typeof(LoginSamplePage));
		GUI.Press("LoginAndRegister");
		Assert.True(TestGame.Run(() => signedIn, 5));
		Object.Destroy(sample);
	}
}
