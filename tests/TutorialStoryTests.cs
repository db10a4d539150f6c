using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The tutorial's story stages (steps 20 to 67): a returning player resumed from the title plays each stage through the pages it opens.
public class TutorialStoryTests
{
	static PageSwitchManager Pages => Singleton<PageSwitchManager>.Instance;

	static bool Shown(string page) => FooterMenuRuntimeModel.Get().PageName == page && !Pages.IsPageSwitching();

	// A returning player whose saved step is this: the title signs them in, and its login button resumes the tutorial there (through the
	// scene's TutorialDebugMode) on the page that step opens. A battle an earlier test left unfinished was dropped before.
	static void Resume(int step, string page)
	{
		TestGame.Start();
		TestGame.Call<BaseMsgPackDataRes>(done => MsgPackDataAPI.CreateConnection("/battle/deny_pending_battle", done));
		TestGame.Server.User.tutorialStep = step;
		Singleton<DataBase>.Instance.DeleteModel<PendingBattleModel>();
		TestGame.Switch("login_page", new LoginPagePretask());
		LoginPageController title = TestGame.Prefab<LoginPageController>(p => p.OpeningCI.AddComponent<Animation>());
		TestGame.Click(title.LoginButton);
		Assert.True(TestGame.Run(() => Shown(page)));
		Object.Destroy(title.gameObject);
		Assert.True(TutorialManager.inTutorial);
	}

	// The tutorial ended, as after its last step, and the home page opened again; field 1's map is the one chosen again (the material
	// quest's map chose field 2).
	static void Leave()
	{
		BattleSelectedModel.Get().fieldId = 1;
		BattleSelectedModel.Get().worldId = 1;
		Singleton<TimeManager>.Instance.Resume();
		TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.LastStepEnd);
		Pages.SwitchScene("main_scene", "home_page", PageSwitchManager.Effect.Loading, new HomePagePretask(true));
		Assert.True(TestGame.Run(() => GameObject.Find("main_scene") != null && !Pages.IsPageSwitching()));
		Assert.False(TutorialManager.inTutorial);
	}

	// The conversation page as its prefab holds it, its frame button tapped (as fast as it takes taps) until the page is left, then left be
	// until `over`; the conversation's id.
	static int Talk(Func<bool> over)
	{
		Singleton<DataBase>.Instance.DeleteModel<StoryMstModel>();
		ConversationPageController talk = TestGame.Prefab<ConversationPageController>(p => {
			p.Icon.AddComponent<TweenScale>();
			p.blackFadeEffect.AddComponent<TweenAlpha>().onFinished.Add(new EventDelegate(p.OnFadeFinished));
		});
		int id = talk.SerifId;
		bool left = false;
		try {
			Assert.True(TestGame.Run(() => {
				if (over()) return true;
				left |= Pages.IsPageSwitching();
				if (!left && talk.gameObject.activeInHierarchy && talk.NGUICamera.eventReceiverMask != 1 << Config.LAYER_NONE) talk.FrameButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				return false;
			}, 60));
		} finally {
			Object.Destroy(talk.gameObject);
		}
		return id;
	}

	// A new step of this story quest played as the tutorial leads: the quest page the program opened (by the map's tap on the quest's area
	// or the conversation's end), its card tapped (once the page takes taps) unless the page centred it, the step's row, the partner and
	// party pages and the start button; the stage's conversation before the battle, tapped to its end, starts the battle, which is won; the
	// result page, tapped through, tells the conversation after it, whose end opens the next page. The conversations told, the step the
	// stage's start saved and the one its win saved.
	static int[] Stage(int questId, int questStepId = 1)
	{
		BattleSelectedModel bsm = BattleSelectedModel.Get();
		bsm.IsPendingBattle = false;
		Assert.True(TestGame.Run(() => Shown("quest_selection_page")));
		QuestSelectionPageController quests = TestGame.QuestPage();
		QuestDataModel quest = TestGame.Model<QuestDataModel[]>().Single(q => q.questId == questId);
		MainStoryBaseController[] cards = quests.QuestUIGrid.GetComponentsInChildren<MainStoryBaseController>();
		GameObject card = cards.Single(c => c.QuestData == quest).gameObject;
		Assert.True(TestGame.Run(() => quests.NGUICamera.GetComponent<UICamera>().eventReceiverMask != 1 << Config.LAYER_NONE && quests.UICOC.centeredObject != null && TestGame.QuestSteps(quests).Any()));
		if (quests.UICOC.centeredObject != card) TestGame.Click(card);
		Assert.True(TestGame.Run(() => quests.UICOC.centeredObject == card && TestGame.QuestSteps(quests).Any(r => r.StepData.questStepId == questStepId) && TestGame.QuestSteps(quests).All(r => quest.steps.Contains(r.StepData))));
		TestGame.Click(TestGame.QuestSteps(quests).Single(s => s.StepData.questStepId == questStepId).gameObject);
		Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
		Object.Destroy(quests.gameObject);
		Assert.Equal(new[] { questId, questStepId, 1, Array.IndexOf(cards, card.GetComponent<MainStoryBaseController>()) }, new[] { bsm.questId, bsm.questStepId, bsm.questStepStatus, bsm.selectedIndex });
		TestGame.ChoosePartner(p => true);
		PartySelectPageController party = TestGame.PartySelectPage();
		TestGame.Click(party.StartButton);
		Assert.True(TestGame.Run(() => Shown("conversation_page")));
		Object.Destroy(party.gameObject);
		TestGame.DropPartner();

		Singleton<DataBase>.Instance.DeleteModel<BattleDataModel>();
		int before = Talk(() => GameObject.Find("battle_scene") != null && !Pages.IsPageSwitching() && TestGame.Model<BattleDataModel>() != null);
		int started = TestGame.Server.User.tutorialStep;
		BattleDataModel battle = TestGame.Model<BattleDataModel>();
		Assert.Equal(new[] { questId, questStepId }, new[] { battle.questId, battle.questStepId });

		// The battle's win, as the battle page sends it.
		BattleResultModel result = ScriptableObject.CreateInstance<BattleResultModel>();
		result.battleId = battle.battleId;
		result.questId = questId;
		result.questStepId = questStepId;
		result.partyDataId = battle.partyDataId;
		result.win = true;
		TestGame.ShowResult(result);
		int won = TestGame.Server.User.tutorialStep;
		TestGame.ResultPage();
		int after = 0;
		if (Shown("conversation_page")) after = Talk(() => !Pages.IsPageSwitching() && FooterMenuRuntimeModel.Get().PageName != "conversation_page");
		Assert.Equal(won, TestGame.Server.User.tutorialStep);
		return new[] { before, started, won, after };
	}

	// The tutorial overlay page as its prefab holds it (its info's label and next mark, its anchors' arrow, hand and frames).
	internal static TutorialOverlayPageController Overlay() => TestGame.Prefab<TutorialOverlayPageController>(p => {
		p.Label.transform.parent = p.Info.transform;
		TestGame.Child(p.Info.gameObject, "Sprite_Next", typeof(UISprite));
		foreach (Transform anchor in new[] { p.AnchorCenter, p.AnchorTopRight }) {
			foreach (string part in new[] { "Arrow", "Hand" }) TestGame.Child(anchor.gameObject, "Panel/" + part, typeof(UISprite));
			foreach (string part in new[] { "Circle", "Square" }) TestGame.Child(anchor.gameObject, "Panel/" + part, typeof(UITexture));
		}
	});

	// A guide's overlay, opened as its page opens it, its info tapped (as fast as it takes taps) until `over`; where it hides its info for the
	// page it goes to, that page opens the overlay again. The guide's steps shown.
	static List<int> Guide(Func<bool> over)
	{
		Pages.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Additional);
		Assert.True(TestGame.Run(() => !Pages.IsPageSwitching()));
		TutorialOverlayPageController overlay = Overlay();
		var shown = new List<int>();
		try {
			Assert.True(TestGame.Run(() => {
				if (shown.LastOrDefault() != TutorialManager.ppt_id) shown.Add(TutorialManager.ppt_id);
				if (over()) return true;
				if (Pages.IsPageSwitching()) return false;
				if (!overlay.Info.gameObject.activeSelf) {
					overlay.gameObject.SetActive(false);
					overlay.Info.gameObject.SetActive(true);
					overlay.gameObject.SetActive(true);
				}
				overlay.Info.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				return false;
			}, 60));
		} finally {
			Object.Destroy(overlay.gameObject);
		}
		return shown;
	}

	// The map the program opened, as its prefab holds it, with its next arrow over the city of the next story's area; the cities the data
	// does not reach are greyed and refuse their taps, and that city tapped (the character walks there) opens its quests.
	static void ToNextStory(int areaId, params int[] unlit)
	{
		AreaPageController map = TutorialTests.AreaPage();
		Transform city = TutorialTests.City(map, areaId);
		Assert.True(TestGame.Run(() => map.MainCamera.eventReceiverMask != 1 << Config.LAYER_NONE));
		TutorialTests.Over(map, city);
		Assert.True(map.IsAreaEnable(city.gameObject));
		foreach (int id in unlit) {
			Assert.False(map.IsAreaEnable(TutorialTests.City(map, id).gameObject));
			TutorialTests.TapMap(map, TutorialTests.City(map, id));
			Assert.True(Shown("area_page"));
		}
		TutorialTests.TapMap(map, city);
		Assert.True(TestGame.Run(() => Shown("quest_selection_page")));
		Assert.Equal(areaId, BattleSelectedModel.Get().areaId);
	}

	[Fact]
	public void StoryStagesFromTheMapGuidesEndGoOnStageByStageFromTheMapsTapsThroughTheMateriaGuideToTheMapAtStep42()
	{
		TestGame.Server.StoryAt(101);
		try {
			// A player who left at step 20 resumes at the map guide (step 24), which leads through area 3's quests and back to the map, and saves 25.
			Resume(20, "area_page");
			Assert.Equal(new[] { 24, 331 }, new[] { TutorialManager.step, TutorialManager.ppt_id });
			List<int> guide = Guide(() => TestGame.Server.User.tutorialStep == 25 && Shown("area_page"));
			Assert.Equal(Enumerable.Range(331, 6).Concat(new[] { 352 }), guide);

			// The map at 25: the guide's hand goes along the unopened treasure boxes on the road to area 11, the story's; each tapped (the
			// character walks there) gives its reward, and the popup's OK gives the map back.
			AreaPageController map = TutorialTests.AreaPage();
			MassPopupController popup = map.transform.parent.GetComponentInChildren<MassPopupController>();
			foreach (int box in new[] { 19, 20, 21 }) {
				Transform mass = TutorialTests.Mass(map, box);
				Assert.True(TestGame.Run(() => map.MainCamera.eventReceiverMask != 1 << Config.LAYER_NONE && map.NextHighlightingHand.activeSelf));
				if (!mass.Find("Sprite_Box").gameObject.activeSelf) continue;
				Assert.InRange(map.NextHighlightingHand.transform.localPosition.x - mass.localPosition.x, -1f, 1f);
				TutorialTests.TapMap(map, mass);
				Assert.True(TestGame.Run(() => popup.treasureGetAnim.activeSelf));
				TestGame.Click(popup.treasureGetAnimBg);
				TestGame.Click(popup.okButton);
				Assert.False(mass.Find("Sprite_Box").gameObject.activeSelf);
			}
			// Then the story's first stage, from area 11's quests (its first card centred).
			ToNextStory(11);

			// Each story stage: its start saves its first step, its win the next stage's (stage 38-40's only on its quest's last step; its first
			// step's story lines follow as the quest's own).
			int[][] stages = {
				new[] { 101, 1, 10005, 24, 27, 10006 }, new[] { 102, 1, 10007, 27, 30, 10008 }, new[] { 103, 1, 10009, 30, 33, 10010 }, new[] { 104, 1, 10011, 33, 35, 10012 },
				new[] { 105, 1, 10013, 35, 38, 10014 }, new[] { 106, 1, 10015, 38, 38, 20000 + 106 * 100 + 1 }, new[] { 106, 2, 10015, 38, 41, 10016 }
			};
			foreach (int[] stage in stages) Assert.Equal(stage.Skip(2), Stage(stage[0], stage[1]));

			// The materia guide (step 41): the quest page shows the quest's clear reward, whose OK opens the map; a second after it shows, the
			// map's branch saves the guide's start and opens its overlay.
			QuestSelectionPageController quests = TestGame.QuestPage();
			Assert.True(TestGame.Run(() => quests.treasureGetAnim.activeSelf));
			TestGame.Click(quests.treasureGetAnimBg);
			Assert.True(quests.RewardWindow.activeSelf);
			TestGame.Click(quests.RewardOKButton);
			Object.Destroy(quests.gameObject);
			TutorialTests.AreaPage();
			Assert.True(TestGame.Run(() => TutorialManager.ppt_id == 414 && TestGame.Server.User.tutorialStep == 41 && TutorialTests.Shown == "tutorial_overlay_page" && !Pages.IsPageSwitching()));

			// Its first line (414), tapped, opens the footer's other menu with only the item button on and points at it (415).
			FooterMenuPageController footer = TestGame.FooterPage();
			TutorialOverlayPageController overlay = Overlay();
			Assert.StartsWith("マテリアシステム", overlay.Label.text);
			TestGame.Click(overlay.Info.gameObject);
			Assert.Equal(415, TutorialManager.ppt_id);
			Assert.False(overlay.Info.gameObject.activeSelf);
			Assert.True(overlay.AnchorCenter.Find("Panel/Hand").gameObject.activeSelf);
			Assert.True(footer.OtherButtonGroup.activeSelf);
			Assert.Equal(new[] { (int)FooterMenuUtility.OtherButtonType.Item }, Enumerable.Range(0, footer.OtherButtonArray.Length).Where(i => footer.OtherButtonArray[i].GetComponent<UISprite>().color == Color.white));

			// The item button opens the item list on its rise materia, whose overlay tells of the list (418); tapped, it points at the first
			// materia, the only one taking a tap (419).
			TestGame.Click(footer.OtherButtonArray[(int)FooterMenuUtility.OtherButtonType.Item]);
			Assert.True(TestGame.Run(() => Shown("item_list_page")));
			Assert.False(overlay.AnchorCenter.gameObject.activeSelf);
			Object.Destroy(overlay.gameObject);
			Object.Destroy(footer.transform.root.gameObject);
			ItemListPageController items = TestGame.ItemListPage();
			Assert.True(items.Material.RiseMaterial.Contents.activeSelf);
			Assert.True(TestGame.Run(() => TutorialManager.ppt_id == 418 && !Pages.IsPageSwitching()));
			overlay = Overlay();
			Assert.StartsWith("マテリアの一覧画面", overlay.Label.text);
			TestGame.Click(overlay.Info.gameObject);
			Assert.Equal(419, TutorialManager.ppt_id);
			MaterialBaseController[] rows = items.Material.RiseMaterial.UIGrid.GetComponentsInChildren<MaterialBaseController>().Where(r => r.materiaData != null).ToArray();
			Assert.True(TestGame.Run(() => rows[0].GetComponent<UICustomButtonMessage>() != null));
			Assert.All(rows.Skip(1), r => Assert.Null(r.GetComponent<UICustomButtonMessage>()));
			MateriaData materia = rows[0].materiaData;

			// The materia opens the unit list to choose whom it arms, with the hero first, the only unit taking a tap, pointed at (420).
			TestGame.Click(rows[0].gameObject);
			Assert.True(TestGame.Run(() => Shown("unit_top_page")));
			Object.Destroy(items.gameObject);
			Object.Destroy(overlay.gameObject);
			GameObject scene = new GameObject("scene");
			UnitTopPageController top = TestGame.UnitTopPage(scene);
			Assert.True(TestGame.Run(() => TutorialManager.ppt_id == 420 && !Pages.IsPageSwitching()));
			overlay = Overlay();
			UnitBaseController[] cards = top.UIGrid.GetComponentsInChildren<UnitBaseController>().Where(c => c.UnitModel != null).ToArray();
			Assert.Equal(50001, cards[0].UnitModel.unitMstId);
			Assert.True(TestGame.Run(() => cards[0].GetComponent<UICustomButtonMessage>() != null));
			Assert.All(cards.Skip(1), c => Assert.Null(c.GetComponent<UICustomButtonMessage>()));

			// The hero opens the confirm, whose OK (pointed at, 421) arms the materia; armed, the step is done (42) and the guide points at
			// the result's back button (422), which shows the guide's last line (423); tapped, the next story stage's start (42) is saved
			// and the map opens.
			TestGame.Click(cards[0].gameObject);
			Assert.Equal(421, TutorialManager.ppt_id);
			Assert.True(top.Confirm2Popup.activeSelf);
			TestGame.Click(top.Confirm2OkButton);
			Assert.True(TestGame.Run(() => top.InfoPopup.activeSelf && TestGame.Server.User.tutorialStep == 42 && !Pages.IsPageSwitching()));
			Assert.Equal(materia.materiaMstId, TestGame.Units().Single(u => u.unitDataId == cards[0].UnitModel.unitDataId).materia);
			Assert.Equal(new[] { 42, 423 }, new[] { TutorialManager.step, TutorialManager.ppt_id });
			Assert.Equal(new Vector3(0f, -230f), overlay.AnchorCenter.Find("Panel/Hand").GetComponent<TweenPosition>().from);
			TestGame.Click(top.InfoPopupBackButton);
			Assert.True(TestGame.Run(() => overlay.Info.gameObject.activeSelf));
			Assert.False(top.InfoPopup.activeSelf);
			Assert.StartsWith("マテリアを使用することで", overlay.Label.text);
			TestGame.Click(overlay.Info.gameObject);
			Assert.True(TestGame.Run(() => Shown("area_page")));
			Assert.Equal(new[] { 42, 450, 42 }, new[] { TutorialManager.step, TutorialManager.ppt_id, TestGame.Server.User.tutorialStep });
			Object.Destroy(overlay.gameObject);
			Object.Destroy(scene);

			// The map at 42 leads to the next stage's area, whose page is tapped on to its quest.
			ToNextStory(11);
			Assert.Equal(new[] { 10017, 42, 45, 10018 }, Stage(107));
		} finally {
			Leave();
		}
	}

	[Fact]
	public void StoryStagesFromStep45GoOnStageByStageThroughTheMaterialQuestsGateAndThePentagramGuideToTheHomePageAtStep67()
	{
		TestGame.Server.StoryAt(108);
		try {
			// A player who left at step 45 resumes on the home page; the footer's quest button and its story button open the next story's map.
			Resume(45, "home_page");
			FooterMenuPageController footer = TestGame.FooterPage();
			TestGame.Click(footer.FooterButtonArray[(int)FooterMenuUtility.FooterType.TypeQuest]);
			TestGame.Click(footer.QuestButtonArray[(int)FooterMenuUtility.QuestButtonType.Story]);
			Assert.True(TestGame.Run(() => Shown("area_page")));
			Object.Destroy(footer.transform.root.gameObject);
			ToNextStory(11);
			int[][] stages = new[] {
				new[] { 108, 1, 10019, 45, 48, 10020 }, new[] { 109, 1, 10021, 48, 51, 10022 }, new[] { 110, 1, 10023, 51, 53, 10024 },
				new[] { 111, 1, 10025, 53, 56, 10026 }, new[] { 112, 1, 10027, 56, 59, 10028 }, new[] { 113, 1, 10029, 59, 62, 10030 }
			};
			foreach (int[] stage in stages) Assert.Equal(stage.Skip(2), Stage(stage[0], stage[1]));

			// The last story stage of field 1 (59-61) saves 62, and conversation 10030's end opens the material quest's map (field 2): the
			// gate (area 18), where the character stands, with the road on to area 19 shown and not open yet; the gate, next, is the one city
			// lit, and tapped it opens its quests: the material quest's stage (62-64), won, goes on to the pentagram guide (65).
			Assert.True(Shown("area_page"));
			Assert.Equal(new[] { 2, 0 }, new[] { BattleSelectedModel.Get().fieldId, BattleSelectedModel.Get().worldId });
			AreaMapDataModel[] areas = TestGame.Model<AreaMapDataModel[]>();
			Assert.Equal(new[] { 18, 19 }, areas.Select(a => a.areaId));
			NextAreaDataModel road = areas[0].nextAreas.Single();
			Assert.Equal(new[] { 19, 1, 0 }, new[] { road.areaId, road.showRoadImg, road.roadOpenFlag });
			Assert.Equal(18, TestGame.Model<LatestPositionModel>().latestAreaId);
			ToNextStory(18, 19);
			Assert.Equal(new[] { 10031, 62, 65, 10032 }, Stage(114));
			Assert.True(Shown("tutorial_pentagram_page"));
			Assert.True(TutorialManager.IsFirstPentagram());

			// The pentagram guide (its prefab: the parts its steps show, colliders on the speech frame and step buttons, the finger's tween)
			// plays conversation 10032, tapped a frame at a time as the player taps: the popup while it holds the input, else the speech
			// frame, else the step's button, else the popup; three abilities are taken on the way (of the guide's own 5 AP), and it ends on
			// the pentagram page.
			Assert.Equal(10032, TestGame.Model<SerifListModel>().GetSerifId());
			TutorialPentagramController guide = TestGame.Prefab<TutorialPentagramController>(p => {
				foreach (string part in "BG1,BG2,BG3,BG4,BG5,Luu1,Luu3,step5,step7,step9,step12,step18,step19,step21".Split(',')) new GameObject(part).transform.parent = p.partsContainer.transform;
				foreach (GameObject b in new[] { p.serihuFrame, p.Step7button, p.Step9button, p.Step12button, p.Step21button }) b.AddComponent<BoxCollider>();
				p.PopupFinger.AddComponent<TweenPosition>();
			});
			int popupOnly = 1 << Config.LAYER_2DPOPUP;
			Assert.True(TestGame.Run(() => {
				if (Shown("pentagram_page")) return true;
				if (Pages.IsPageSwitching()) return false;
				string button = new[] { "Step7button", "Step9button", "Step12button", "Step21button" }.FirstOrDefault(n => ((GameObject)typeof(TutorialPentagramController).GetField(n).GetValue(guide)).GetComponent<BoxCollider>().enabled);
				bool frame = guide.serihuFrame.GetComponent<BoxCollider>().enabled;
				if (guide.PopupWindow.activeSelf && (guide.NGUICamera.eventReceiverMask == popupOnly || !frame && button == null)) {
					if (guide.PopupButtonYes.activeSelf) guide.OnPopupButtonYesClicked(); else guide.OnPopupButtonOKClicked();
				} else if (frame) {
					guide.OnSerihuBtnClicked();
				} else {
					typeof(TutorialPentagramController).GetMethod("On" + button + "Clicked").Invoke(guide, null);
				}
				return false;
			}, 60));
			Assert.Equal("AP:2", guide.APLabel.text);
			Object.Destroy(guide.gameObject);

			// The pentagram page's return button saves the guide's end (66) and tells the last conversation, from its line 46; its end saves
			// 67, which ends the tutorial, and opens the home page.
			PentagramPageController pentagram = TestGame.PentagramPage();
			TestGame.Click(pentagram.ReturnButton);
			Assert.True(TestGame.Run(() => Shown("conversation_page")));
			Object.Destroy(pentagram.gameObject);
			Assert.Equal(new[] { 66, 66 }, new[] { TutorialManager.step, TestGame.Server.User.tutorialStep });
			Assert.Equal(10032, Talk(() => Shown("home_page")));
			Assert.Equal(67, TestGame.Server.User.tutorialStep);
			Assert.False(TutorialManager.inTutorial);
		} finally {
			Leave();
		}
	}
}
