using System;
using System.Linq;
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
	public void TutorialOverlayAndUnitDetailGuideGoOnByTapsAndTheOpeningsSkipLeadsThroughTheFirstConversationIntoTheFirstBattle()
	{
		TestGame.Start();
		TutorialDebugMode debug = UnityEngine.Object.FindObjectOfType<TutorialDebugMode>();
		var pages = Singleton<PageSwitchManager>.Instance;
		ConversationPageController talk = null;
		try {
			// The map step's overlay shows its info and points its arrow at the map; a tap on the info shows the next one, and the next tap
			// opens the third area's quests.
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.ReleaseFirstMapEnd);
			TutorialOverlayPageController overlay = TestGame.Prefab<TutorialOverlayPageController>(p => {
				p.Label.transform.parent = p.Info.transform;
				TestGame.Child(p.Info.gameObject, "Sprite_Next", typeof(UISprite));
				foreach (Transform anchor in new[] { p.AnchorCenter, p.AnchorTopRight }) {
					foreach (string part in new[] { "Arrow", "Hand" }) TestGame.Child(anchor.gameObject, "Panel/" + part, typeof(UISprite));
					foreach (string part in new[] { "Circle", "Square" }) TestGame.Child(anchor.gameObject, "Panel/" + part, typeof(UITexture));
				}
			});
			Transform arrow = overlay.AnchorCenter.Find("Panel/Arrow");
			Assert.Contains("マップ画面", overlay.Label.text);
			Assert.Equal(new Vector3(-350f, -180f), arrow.localPosition);
			Assert.True(overlay.AnchorCenter.Find("Panel/Circle").gameObject.activeSelf);
			TestGame.Click(overlay.Info.gameObject);
			Assert.Contains("ユニット固有のストーリー", overlay.Label.text);
			Assert.Equal(new Vector3(10f, -70f), arrow.localPosition);
			TestGame.Run(() => false, 0.6); // the button takes a second tap only after its wait
			overlay.Info.SendMessage("OnClick");
			Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "quest_selection_page" && !pages.IsPageSwitching()));
			Assert.Equal(3, BattleSelectedModel.Get().areaId);
			UnityEngine.Object.Destroy(overlay.gameObject);

			// The unit detail guide goes a tap a line (the first finishes the typing) to its last line, then marks itself seen and opens the
			// unit detail again.
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.LastStepEnd);
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstUnitDetailStart);
			TestGame.Switch("tutorial_unit_detail_basic_page", new TutorialCommonPretask("first_unit"));
			TutorialUnitDetailBasicPageController guide = TestGame.Prefab<TutorialUnitDetailBasicPageController>(p => {
				p.Steps = Enumerable.Range(1, 29).Select(i => TestGame.Child(p.gameObject, "Step" + i)).ToArray();
				foreach (GameObject eris in new[] { p.Step4Eris, p.Step7Eris, p.Step10Eris, p.Step14Eris, p.Step17Eris, p.Step20Eris, p.Step23Eris, p.Step26Eris, p.Step29Eris }) TestGame.Child(eris, "Panel/Label_Content", typeof(UILabel));
			});
			Assert.True(TestGame.Run(() => {
				if (FooterMenuRuntimeModel.Get().PageName == "tutorial_unit_detail_basic_page") guide.TouchButton.SendMessage("OnClick");
				return FooterMenuRuntimeModel.Get().PageName == "unit_detail_page" && !pages.IsPageSwitching();
			}));
			Assert.StartsWith("最後まで", guide.Step29Eris.GetComponentInChildren<UILabel>().text);
			Assert.False(TutorialManager.IsFirstUnitDetail());
			UnityEngine.Object.Destroy(guide.gameObject);

			// A new player's tutorial starts at the opening.
			TutorialManager.inTutorial = true;
			debug.StartFrom = TutorialDebugMode.TutorialStep.Step1;
			debug.StartTutorial();
			Assert.True(TestGame.Run(() => !pages.IsPageSwitching()));
			Singleton<DataBase>.Instance.DeleteModel<SerifListModel>();
			// The skip button shows once the opening's background download is over; a tap saves the start and opens the first conversation.
			TutorialOpeningPageController page = TestGame.Prefab<TutorialOpeningPageController>(p => p.SkipButton.SetActive(false));
			Assert.True(TestGame.Run(() => page.SkipButton.activeSelf));
			TestGame.Click(page.SkipButton);
			Assert.True(TestGame.Run(() => TestGame.Model<SerifListModel>()?.GetSerifId() == 1 && !pages.IsPageSwitching()));
			Assert.Equal(2, TestGame.Server.User.tutorialStep);
			UnityEngine.Object.Destroy(page.gameObject);
			// Taps run the conversation to its end, which saves the first battle's step and starts the tutorial battle.
			Singleton<DataBase>.Instance.DeleteModel<BattleDataModel>();
			talk = TestGame.Prefab<ConversationPageController>(p => p.Icon.AddComponent<TweenScale>());
			Assert.True(TestGame.Run(() => {
				if (TutorialManager.step == 2 && talk.NGUICamera.eventReceiverMask != 1 << Config.LAYER_NONE) talk.OnFrameButtonClicked();
				return GameObject.Find("battle_scene") != null && !pages.IsPageSwitching() && TestGame.Model<BattleDataModel>() != null;
			}, 60));
			Assert.Equal(90001, TestGame.Model<BattleDataModel>().questId);
			Assert.Equal(3, TestGame.Server.User.tutorialStep);
		} finally {
			if (talk != null) UnityEngine.Object.Destroy(talk.gameObject);
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.LastStepEnd);
			// The unit detail guide is left unseen, as a new player has it.
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstUnitDetailStart);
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

	// The menu top as its prefab holds it (a camera beside its NGUI camera), a button tapped there and the page it opens with its pretask.
	static void OpenFromMenuTop(Func<MenuTopPageController, GameObject> button, string page)
	{
		TestGame.Switch("menu_top_page", new MenuPagePretask());
		MenuTopPageController top = TestGame.Prefab<MenuTopPageController>(p => p.NGUICamera.gameObject.AddComponent<Camera>());
		TestGame.Click(button(top));
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == page && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		UnityEngine.Object.Destroy(top.gameObject);
	}

	[Fact]
	public void MenuTopButtonsOpenTheirPages()
	{
		TestGame.Switch("menu_top_page", new MenuPagePretask());
		MenuTopPageController top = TestGame.Prefab<MenuTopPageController>(p => p.NGUICamera.gameObject.AddComponent<Camera>());
		var buttons = new[] { (top.HomeButton, "home_page"), (top.PlayerButton, "menu_playerinfo_page"), (top.UnitButton, "menu_unitlist_page"), (top.SerialCodeButton, "menu_serial_code_page"),
			(top.LinkButton, "menu_link_page"), (top.MigrationButton, "menu_migration_publication_page"), (top.SettingButton, "menu_setting_page"), (top.MateriaButton, "item_list_page"),
			(top.PentagramButton, "pentagram_page"), (top.BoostItemButton, "item_list_page"), (top.EvolutionMaterialsButton, "evolution_material_page"), (top.MissionButton, "mission_top_page") };
		foreach (var (button, page) in buttons) {
			// A tap masks the page's input until the next page opens (Home's tap is taken a second after the page opens).
			top.NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
			TestGame.Click(button);
			Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == page && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		}
		UnityEngine.Object.Destroy(top.gameObject);
	}

	[Fact]
	public void InfoAndHelpOpenTheServersPagesInTheWebViewAndTheHelpPagesButtonsItsPopup()
	{
		TestGame.Switch("menu_top_page", new MenuPagePretask());
		MenuTopPageController page = TestGame.Prefab<MenuTopPageController>();
		EngineLoop.RunFrame();
		// Each page in the web view under its title; once it is closed the menu takes taps again.
		foreach (var (button, path, title) in new[] { (page.InfoButton, "/info/top/", WebviewConfig.MENU_INFO_TEXT), (page.HelpButton, "/help/", WebviewConfig.MENU_HELP_TEXT) }) {
			TestGame.Click(button);
			EngineLoop.RunFrame();
			WebViewObject view = page.NetUICon.WebviewUI.GetComponent<WebviewLoader>().DefaultWebviewObject.GetComponent<WebViewObject>();
			Assert.Equal(Environment.GetEnvironmentVariable("GAME_SERVER_URL") + path, view.Url);
			Assert.True(view.Visibility);
			Assert.Equal(title, page.NetUICon.WebviewUI.GetComponent<WebviewUIController>().LabelTitle.text);
			page.NetUICon.WebviewUI.GetComponent<WebviewUIController>().OnCloseButtonClicked();
			Assert.False(page.NetUICon.WebviewUI.activeSelf);
			Assert.True(TestGame.Run(() => page.NGUICamera.eventReceiverMask == 1 << Config.LAYER_DEFAULT));
		}
		UnityEngine.Object.Destroy(page.gameObject);

		// The help page's buttons open its popup, which alone takes taps (on the popup layer) until its background closes it.
		MenuHelpPageController help = TestGame.Prefab<MenuHelpPageController>(p => {
			p.NGUICamera.AddComponent<UICamera>();
			p.PopupWindow.SetActive(false);
		});
		UICamera camera = help.NGUICamera.GetComponent<UICamera>();
		TestGame.Click(help.Button8);
		Assert.True(help.PopupWindow.activeSelf);
		Assert.Equal(1 << Config.LAYER_2DPOPUP, (int)camera.eventReceiverMask);
		TestGame.Click(help.BgButton);
		Assert.False(help.PopupWindow.activeSelf);
		Assert.Equal(1 << Config.LAYER_DEFAULT, (int)camera.eventReceiverMask);
		UnityEngine.Object.Destroy(help.gameObject);
	}

	[Fact]
	public void StoryListReplaysAClearedQuestsConversationAndComesBack()
	{
		// Quest 6 (the event story no other test plays) cleared, both steps won: only a cleared quest's story can be replayed.
		TestGame.Start();
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		foreach (int step in new[] { 1, 2 }) {
			bsm.battleType = BattleType.Normal;
			bsm.questId = 6;
			bsm.questStepId = step;
			bsm.partyDataId = 1;
			bsm.IsPendingBattle = false;
			BattleResultModel result = ScriptableObject.CreateInstance<BattleResultModel>();
			result.battleId = TestGame.StartBattle().battleId;
			result.questId = 6;
			result.questStepId = step;
			result.partyDataId = 1;
			result.win = true;
			TestGame.ShowResult(result);
		}
		OpenFromMenuTop(top => top.StoryButton, "menu_story_page");
		StoryMstModel[] stories = TestGame.Model<ChapterListModel>().chapterHierarchyList[0].stories;

		// The first chapter's stories in rows named by their quests (the template row kept in the grid); a cleared one's row takes a tap.
		MenuStoryPageController.StaticIndex = 0;
		MenuStoryPageController page = TestGame.Prefab<MenuStoryPageController>(p => {
			p.StoryGrid.AddComponent<UIGrid>();
			p.StoryBase.transform.parent = p.StoryGrid.transform;
			p.StoryBase.AddComponent<UIButtonScaleCurve>();
			p.StoryBase.AddComponent<UIButtonColorCurve>();
			TestGame.Child(p.StoryBase, "Label", typeof(UILabel));
		});
		Assert.True(TestGame.Run(() => page.StoryGrid.transform.childCount == stories.Length + 1));
		EngineLoop.RunFrame();
		Assert.Equal(stories.Select(s => s.questStatus == 3), stories.Select(s => page.StoryGrid.transform.Find(s.questId.ToString()).GetComponent<UICustomButtonMessage>() != null));
		StoryMstModel story = stories.First(s => s.questId == 6);
		Assert.Equal(story.subtitle + "　" + story.questName, page.StoryGrid.transform.Find("6").GetComponentInChildren<UILabel>().text);
		TestGame.Click(page.StoryGrid.transform.Find("6").gameObject);
		Assert.True(TestGame.Run(() => MenuStoryPageController.IsShowingMenuStorySerif && FooterMenuRuntimeModel.Get().PageName == "conversation_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		UnityEngine.Object.Destroy(page.gameObject);

		// Its lines a tap each, then the story list again.
		var lines = TestGame.Conversation(() => MenuStoryPageController.IsShowingMenuStorySerif, "menu_story_page");
		Assert.Equal(TestGame.Model<SerifListModel>().serifList.Select(l => l.serif), lines);
		Assert.Contains("Quest 6", lines[0]);
	}

	[Fact]
	public void CreditsListTheServersNamesAndRollUpToTheLastPicture()
	{
		OpenFromMenuTop(top => top.CreditButton, "menu_credit_page");
		CreditDataModel credits = TestGame.Model<CreditDataModel>();
		CopyrightsDataModel copyrights = TestGame.Model<CopyrightsDataModel>();
		// Its prefab under the UI root's scale: the label templates, the copyrights' root and the last picture on the copyrights panel.
		GameObject root = new GameObject("UI Root");
		root.transform.localScale = Vector3.one * 2f / 640;
		MenuCreditPageController page = TestGame.Prefab<MenuCreditPageController>(p => {
			p.transform.SetParent(root.transform, false);
			foreach (GameObject label in new[] { p.CreditsBasePositionLabel, p.CreditsBaseNameLabel, p.CreditsBaseSubNameLabel, p.CopyrightsBaseTitleLabel, p.CopyrightsBaseContentsLabel }) label.AddComponent<UILabel>();
			p.Copyright.transform.parent = p.CopyrightsPanel.transform;
			p.FinalTexture.transform.parent = p.CopyrightsPanel.transform;
		});
		// Each position over its names, in the server's order; then the copyrights.
		Assert.Equal(new[] { credits.positionsList[0], credits.projectManager[0], credits.positionsList[1], credits.direction[0] }, page.CreditPanel.GetComponentsInChildren<UILabel>().Select(l => l.text));
		Assert.Equal(new[] { copyrights.list[0], copyrights.contents[0] }, page.Copyright.GetComponentsInChildren<UILabel>().Select(l => l.text));
		// After a pause the roll goes up until the last picture is in the middle, and stays there.
		Assert.True(TestGame.Run(() => !page.DraggablePanel.enabled));
		Assert.Equal(0f, page.FinalTexture.transform.position.y);
		Assert.True(page.CreditPanel.transform.localPosition.y > 0);
		Assert.False(page.CopyrightsPanel.GetComponent<BoxCollider>().enabled);
		UnityEngine.Object.Destroy(root);
	}

	[Fact]
	public void AgreementOpensEachRuleInTheWebView()
	{
		OpenFromMenuTop(top => top.AgreementButton, "menu_agreement_page");
		MenuAgreementPageController page = TestGame.Prefab<MenuAgreementPageController>();
		EngineLoop.RunFrame();
		// From the menu there is no return to the title.
		Assert.False(page.ReturnButton.activeSelf);
		var rules = new[] { (page.Button1, WebviewConfig.URL_MENU_SERVICE_RULE, WebviewConfig.MENU_SERVICE_RULE_TEXT), (page.Button2, WebviewConfig.URL_MENU_COMMERCIAL_RULE, WebviewConfig.MENU_COMMERCIAL_RULE_TEXT),
			(page.Button3, WebviewConfig.URL_MENU_FUND_SETTLEMENT, WebviewConfig.MENU_FUND_SETTLEMENT_TEXT), (page.Button4, WebviewConfig.URL_MENU_PRIVACY_POLICY, WebviewConfig.MENU_PRIVACY_POLICY_TEXT),
			(page.Button5, WebviewConfig.URL_MENU_CONFIRM_STONE, WebviewConfig.MENU_CONFIRM_STONE_TEXT) };
		foreach (var (button, url, title) in rules) {
			TestGame.Click(button);
			EngineLoop.RunFrame();
			WebviewUIController ui = page.NetUICon.WebviewUI.GetComponent<WebviewUIController>();
			WebViewObject view = ui.GetComponent<WebviewLoader>().DefaultWebviewObject.GetComponent<WebViewObject>();
			Assert.Equal(new[] { url, title }, new[] { view.Url, ui.LabelTitle.text });
			Assert.True(view.Visibility);
			ui.OnCloseButtonClicked();
			Assert.True(TestGame.Run(() => page.NGUICamera.eventReceiverMask == 1 << Config.LAYER_DEFAULT));
		}
		UnityEngine.Object.Destroy(page.gameObject);
	}

	[Fact]
	public void DownloadPageStartsAndStopsShowingItsProgressAndGoesBackToTheMenu()
	{
		OpenFromMenuTop(top => top.DLButton, "menu_DL_page");
		MenuDLPageController page = TestGame.Prefab<MenuDLPageController>();
		Assert.False(page.DownloadStopButton.activeSelf);
		TestGame.Click(page.DownloadStartButton);
		Assert.Equal(new[] { false, true }, new[] { page.DownloadStartButton.activeSelf, page.DownloadStopButton.activeSelf });
		// The bar's change (the prefab's slider calls the page) shows it in whole percent.
		page.ProgressBar.value = 0.999f;
		page.OnDownloadPercentChange();
		Assert.Equal("99%", page.Percent.text);
		TestGame.Click(page.DownloadStopButton);
		Assert.Equal(new[] { true, false }, new[] { page.DownloadStartButton.activeSelf, page.DownloadStopButton.activeSelf });
		TestGame.Click(page.MenuButton);
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "menu_top_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		UnityEngine.Object.Destroy(page.gameObject);
	}

	[Fact]
	public void InvitationFromTheMenuGivesStonesOnceThroughThePresentBox()
	{
		TestGame.Switch("menu_top_page", new MenuPagePretask());
		// A valid version of 1.10.0 is after 1.7.2 in number order (before it in text order): the menu and the footer both offer the invite.
		TestGame.Model<MenuDataModel>().inviteConfig.validVersion.android = "1.10.0";
		MenuTopPageController top = TestGame.Prefab<MenuTopPageController>();
		Assert.True(top.IsInviteEnabled());
		FooterMenuPageController footer = TestGame.Prefab<FooterMenuPageController>(wake: false);
		Assert.True(footer.IsInviteEnabled());
		UnityEngine.Object.Destroy(footer.gameObject);
		Assert.Equal("招待", top.PresentButtonLabel.text);
		TestGame.Click(top.PresentButton);
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "menu_invitation_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		UnityEngine.Object.Destroy(top.gameObject);

		MenuInvitationPageController page = TestGame.Prefab<MenuInvitationPageController>();
		string own = TestGame.Model<InviteDataModel>().inviteId;
		Assert.Contains(own, page.IDLabel.text);
		TestGame.Click(page.InviteIdCopyButton);
		Assert.Equal(own, GUIUtility.systemCopyBuffer);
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
