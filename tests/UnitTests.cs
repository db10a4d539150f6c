using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class UnitTests
{
	// A page switch whose pretask reads the units and parties afresh (other tests change them on the server).
	static void Switch(string page, ConnectionTask pretask)
	{
		Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
		Singleton<DataBase>.Instance.DeleteModel<PartyModel[]>();
		TestGame.Switch(page, pretask);
	}

	[Fact]
	public void UnitListsLoadAndTheGamesSortFiltersAndOrdersThem()
	{
		Switch("unit_top_page", new UnitTopPretask(false));
		UnitSimpleModel[] served = TestGame.Units();
		Assert.Equal(served.Select(u => u.unitDataId).OrderBy(id => id), TestGame.Model<UnitListModel>().unitList.Select(u => u.unitDataId).OrderBy(id => id));

		// The page as its root opens it after the pretask (Init): a card for each unit shown, from the grid's pooled cards, and the count.
		GameObject scene = new GameObject("scene");
		UnitTopPageController top = TestGame.UnitTopPage(scene);
		Func<UnitSimpleModel[]> visible = () => TestGame.Model<UnitListModel>().unitList.Where(u => u.isVisible).ToArray();
		Action shown = () => Assert.Equal(visible().Select(u => u.unitDataId), top.UIGrid.GetComponentsInChildren<UnitBaseController>().Select(c => c.UnitModel.unitDataId));
		shown();
		// Opened with no pooled cards, the page makes its own, each showing its unit.
		GameObject bare = new GameObject("scene");
		Assert.Equal(visible().Select(u => (int?)u.unitDataId), TestGame.UnitTopPage(bare, false).UIGrid.GetComponentsInChildren<UnitBaseController>().Select(c => c.UnitModel?.unitDataId));
		UnityEngine.Object.Destroy(bare);
		Assert.Equal("[ffd11b]" + served.Length + "[-]/" + TestGame.ReadUser().maxUnit, top.LabelUnit.text);

		// The sort button opens the sort page over the list; its wheels turned to a filter and an order, its search button sorts the list
		// the page shows. Opened again, it stands on the last choice.
		UnitSortPageController sort = null;
		int[] last = null;
		Action<int, int> search = (filter, order) => {
			TestGame.Click(top.SortButton);
			Assert.True(TestGame.Run(() => !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
			// The sort page's prefab, under the scene root that holds the list page: its close clip, and its two wheels of choices (filters,
			// orders), each child named by a six-letter prefix and the choice's number.
			if (sort == null) sort = TestGame.Prefab<UnitSortPageController>(p => {
				p.transform.parent = scene.transform;
				p.Page = p.gameObject;
				p.animation_off_name = "sort_off";
				p.SortGroup.AddComponent<Animation>().AddClip(new AnimationClip { length = 0.5f }, p.animation_off_name);
				for (int i = 0; i < 15; i++) TestGame.Child(p.UIGridSortType.gameObject, "Orders" + i);
				for (int i = 0; i < 10; i++) TestGame.Child(p.UIGridBattleType.gameObject, "Filter" + i);
				p.UIGridSortType.gameObject.AddComponent<CustomUICenterOnChild>();
				p.UIGridBattleType.gameObject.AddComponent<CustomUICenterOnChild>();
			});
			else sort.gameObject.SetActive(true);
			Assert.Equal("入手が新しい順", sort.newestDateLabel.text);
			CustomUICenterOnChild filters = sort.UIGridBattleType.GetComponent<CustomUICenterOnChild>(), orders = sort.UIGridSortType.GetComponent<CustomUICenterOnChild>();
			EngineLoop.RunFrame();
			EngineLoop.RunFrame();
			if (last != null) Assert.Equal(new[] { "Filter" + last[0], "Orders" + last[1] }, new[] { filters.centeredObject.name, orders.centeredObject.name });
			filters.Recenter(filters.transform.Find("Filter" + filter));
			orders.Recenter(orders.transform.Find("Orders" + order));
			TestGame.Click(sort.SearchButton);
			bool switched = false;
			Assert.True(TestGame.Run(() => (switched |= Singleton<PageSwitchManager>.Instance.IsPageSwitching()) && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
			sort.gameObject.SetActive(false);	// suspended by the switch back
			last = new[] { filter, order };
			shown();
		};
		// The four battle-type filters (1 near, 2 far, 3 magic, 4 recovery) each show the units of their type.
		for (int type = 1; type <= 4; type++) {
			search(type, 0);
			Assert.Equal(served.Count(u => u.unitMst.battleType == type), visible().Length);
			Assert.All(visible(), u => Assert.Equal(type, u.unitMst.battleType));
		}
		Assert.NotEqual(0, served.Count(u => u.unitMst.battleType == 1));
		// Fire units only (filter 5), rarest first (order 3); then all again.
		search(5, 3);
		int[] fire = { (int)UnitBaseController.UnitAttribute.Fire, (int)UnitBaseController.UnitAttribute.Flame };
		Assert.Equal(served.Count(u => fire.Contains(u.unitMst.attribute)), visible().Length);
		Assert.All(visible(), u => Assert.Contains(u.unitMst.attribute, fire));
		int[] rarity = TestGame.Model<UnitListModel>().unitList.Select(u => u.unitMst.rarity).ToArray();
		Assert.Equal(rarity.OrderByDescending(r => r), rarity);
		search(0, 0);
		Assert.Equal(served.Length, visible().Length);

		// A long press on a card whose detail the server refuses (no such unit) gives the list its taps back.
		UICamera camera = top.NGUICamera.GetComponent<UICamera>();
		UnitBaseController pressed = top.UIGrid.GetComponentInChildren<UnitBaseController>();
		int id = pressed.UnitModel.unitDataId;
		pressed.UnitModel.unitDataId = -1;
		top.OnLongPressWithSender(pressed.gameObject);
		Assert.True(TestGame.Run(() => camera.eventReceiverMask == 1 << Config.LAYER_DEFAULT));
		pressed.UnitModel.unitDataId = id;
		Assert.True(pressed.collider.enabled);
		// A materia the server refuses to arm (none in stock) gives them back too.
		UnitSelectedModel selected = ScriptableObject.CreateInstance<UnitSelectedModel>();
		selected.unitModel = pressed.UnitModel;
		Singleton<DataBase>.Instance.SetModel(selected);
		MaterialSelectedModel materia = ScriptableObject.CreateInstance<MaterialSelectedModel>();
		materia.selectedMaterialData = new MateriaData { materiaMstId = -1 };
		Singleton<DataBase>.Instance.SetModel(materia);
		TestGame.Click(top.Confirm1PopupOkButton);
		Assert.True(TestGame.Run(() => camera.eventReceiverMask == 1 << Config.LAYER_DEFAULT));
		UnityEngine.Object.Destroy(scene);
	}

	[Fact]
	public void CollectionListsTheOwnedUnitsAndItsEntryOpensTheDetailWithStories()
	{
		TestGame.Switch("menu_unitlist_page", new MenuUnitlistPagePretask());
		CollectionListModel collection = TestGame.Model<CollectionListModel>();
		Assert.Equal(TestGame.Units().Select(u => u.unitMstId).Distinct().OrderBy(id => id), collection.collectionList.Select(c => c.unitDetail.unitMstId));
		Assert.True(collection.unitMstSortList.Length >= collection.collectionList.Length);

		// A tapped book entry goes to the unit detail page, whose pretask loads the unit's stories.
		GameObject book = new GameObject("book");
		book.AddComponent<BookBaseController>().model = collection.collectionList[0];
		MenuUnitlistPageController list = TestGame.Prefab<MenuUnitlistPageController>();
		list.OnUnitClicked(book);
		UnityEngine.Object.Destroy(list.gameObject);
		Assert.True(TestGame.Run(() => TestGame.Model<UnitStoryMstModel[]>() != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		Assert.Same(collection.collectionList[0], TestGame.Model<UnitSelectedModel>().collectionModel);
		UnitStoryMstModel[] stories = TestGame.Model<UnitStoryMstModel[]>();
		Assert.NotEmpty(stories);
		Assert.Equal(3, stories[0].userQuestState);

		// The detail page's story button (named by the story's quest) plays its lines a tap each, then the detail page opens again.
		UnitDetailPageController detail = TestGame.Prefab<UnitDetailPageController>(p => p.NGUICamera.AddComponent<UICamera>());
		detail.OnStoryButtonClicked(new GameObject(stories[0].questId.ToString()));
		Assert.True(TestGame.Run(() => UnitDetailPageController.IsShowUnitStoryConversation && FooterMenuRuntimeModel.Get().PageName == "conversation_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		UnityEngine.Object.Destroy(detail.gameObject);
		var lines = TestGame.Conversation(() => UnitDetailPageController.IsShowUnitStoryConversation, "unit_detail_page");
		Assert.Equal(TestGame.Model<SerifListModel>().serifList.Select(l => l.serif), lines);
	}

	// The party edit page's prefab: five parties on a selector panel, each of five slots (a frame controller with its status, its card's holder and a change button).
	internal static void PartyEditPrefab(PartyEditPageController page)
	{
		page.Panel.AddComponent<SelectorPanel>();
		Transform grid = new GameObject("Grid", typeof(UIGrid)).transform;
		grid.parent = page.Panel.transform;
		for (int p = 0; p < 5; p++) {
			page.PartyButton[p].name = "Button_Party_" + (p + 1);
			page.PartyButton[p].AddComponent<UIToggle>();
			page.Parties[p].name = "Party_" + (p + 1);
			page.Parties[p].transform.parent = grid;
			Transform slots = new GameObject("Units").transform;
			slots.parent = page.Parties[p].transform;
			for (int k = 1; k <= 5; k++) {
				Transform slot = new GameObject("Unit_" + k).transform;
				slot.parent = slots;
				GameObject frame = new GameObject("Unit_Sprite_BG", typeof(BoxCollider));
				frame.transform.parent = slot;
				TestGame.PartySlot(frame);
				TestGame.Child(frame, "Unit");
			}
		}
	}

	[Fact]
	public void PartyEditSavesTheChangedPartyAndALaterReadShowsIt()
	{
		Switch("party_edit_page", new PartyEditPagePretask(1));
		PartyModel party = TestGame.Model<PartyModel[]>()[0];
		int slot = Array.FindIndex(party.partyUnit, m => m.unitDataId == 0 && m.isPartnerUnit == 0);
		UnitSimpleModel pick = TestGame.Model<UnitListModel>().unitList.First(u => party.partyUnit.All(m => m.unitUniqueId != u.unitMst.unitUniqueId));
		PartyEditPageController page = TestGame.Prefab<PartyEditPageController>(PartyEditPrefab);
		Transform frame = page.Parties[0].transform.GetChild(0).GetChild(slot).GetChild(0);
		Assert.True(TestGame.Run(() => frame.GetComponent<UISprite>().spriteName != null));

		// A leader change or unit change tapped while input is blocked is ignored and blocks no later tap: the leader change then opens
		// (its cancel shown; a second tap on it ignored too), and once cancelled the unit change below goes on.
		TestGame.Run(() => false, 0.2);	// past the page's look for its leader's slot, 0.1 s after it loads
		UICamera camera = page.MainCamera;
		GameObject change = frame.GetComponent<PartySelectBaseController>().ChangeUnit.transform.GetChild(0).gameObject;
		camera.eventReceiverMask = 1 << Config.LAYER_NONE;
		page.OnLeaderChangeButtonClicked();
		page.OnChangeUnitButtonClicked(change);
		camera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
		page.OnLeaderChangeButtonClicked();
		Assert.False(page.LeaderChangeButton.activeSelf);
		Assert.True(page.LeaderCancellButton.activeSelf);
		Assert.True(TestGame.Run(() => camera.eventReceiverMask == 1 << Config.LAYER_DEFAULT));
		page.OnLeaderChangeButtonClicked();	// a second tap on the open leader change, ignored as well
		Assert.True(TestGame.Run(() => camera.eventReceiverMask == 1 << Config.LAYER_DEFAULT));
		TestGame.Click(page.LeaderCancellButton);
		Assert.True(TestGame.Run(() => camera.eventReceiverMask == 1 << Config.LAYER_DEFAULT));

		// The slot's change button opens the unit list, where the unit is chosen; back on the edit page it stands in the slot.
		page.OnChangeUnitButtonClicked(change);
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "unit_top_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		page.gameObject.SetActive(false);	// suspended by the switch
		UnitBaseController card = TestGame.Card();
		card.UnitModel = pick;
		GameObject list = new GameObject("unit_top_page");
		list.SetActive(false);
		list.AddComponent<UnitTopPageController>().OnUnitButtonClicked(card.gameObject);
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "party_edit_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		page.gameObject.SetActive(true);
		Assert.Equal(pick.unitDataId, frame.GetComponent<PartySelectBaseController>().model.unitDataId);
		Assert.Equal(pick.unitDataId, TestGame.Model<PartyEditRuntimeModel>().saveParties[0].partyUnit[slot].unitDataId);

		// Leaving the page saves the party; a later read shows every unit in its slot and the partner's slot kept.
		page.gameObject.SetActive(false);
		Assert.True(TestGame.Run(() => TestGame.Model<PartyEditRuntimeModel>().saveParties == null));
		Switch("party_edit_page", new PartyEditPagePretask(1));
		PartyModel after = TestGame.Model<PartyModel[]>()[0];
		Assert.Equal(party.partyUnit.Select((m, i) => i == slot ? pick.unitDataId : m.unitDataId), after.partyUnit.Select(m => m.unitDataId));
		Assert.Equal(party.partyUnit.Select(m => m.isPartnerUnit), after.partyUnit.Select(m => m.isPartnerUnit));
		Assert.Equal(pick.unitMst.unitUniqueId, after.partyUnit[slot].unitUniqueId);
		UnityEngine.Object.Destroy(page.gameObject);
		UnityEngine.Object.Destroy(list);
		UnityEngine.Object.Destroy(card.gameObject);
		// The party saved back as it was, with its free slot (a battle holds four: the partner would not join a full party in later tests).
		party.partyChanged = 1;
		TestGame.Call<PartyRes>(done => MsgPackDataAPI.CreatePostConnection<SavePartiesReq, PartyRes>("/party/saveParties", new SavePartiesReq(new[] { party }), done));
	}

	// A card list page's grid as its prefab holds it: pooled cards, four a row, in its scroll panel.
	static void CardGrid(GameObject grid)
	{
		grid.transform.parent = TestGame.Child(grid.transform.parent.gameObject, "Panel", typeof(UIPanel)).transform;
		grid.transform.parent.GetComponent<UIPanel>().clipRange = new Vector4(0, 0, 400, 400);
		grid.AddComponent<UIGrid>().cellHeight = 100;
		grid.AddComponent<UIWrapContent>();
	}

	[Fact]
	public void EnhancementRaisesTheLevelAtTheCostThePagePreviews()
	{
		// The unit tapped on the base card list opens the enhancement page with it.
		Switch("enhancement_base_card_selection_page", new EnhancementPagePretask());
		EnhancementBaseCardSelectionPageController bases = TestGame.Prefab<EnhancementBaseCardSelectionPageController>(p => {
			p.UnitBase = TestGame.Card().gameObject;
			CardGrid(p.UIGrid);
		});
		UnitBaseController card = bases.UIGrid.GetComponentsInChildren<UnitBaseController>().First(c => c.UnitModel.unitLevel < 10);
		UnitSimpleModel unit = card.UnitModel;
		TestGame.Click(card.gameObject);
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "enhancement_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		UnityEngine.Object.Destroy(bases.gameObject);
		UserDataModel user = TestGame.ReadUser();

		// Its help, opened and closed, leaves Minus off at the unit's own level.
		EnhancementPageController page = EnhancementPage();
		TestGame.Click(page.HelpButton);
		TestGame.Click(page.HelpCloseButton);
		Assert.False(page.MinusButton.collider.enabled);
		// A power-up the server refuses (its growth points gone meanwhile) gives the page its taps back.
		UICamera camera = page.NGUICamera.GetComponent<UICamera>();
		TestGame.Click(page.PlusButton);
		TestGame.Server.User.unitGrowthPoint = 0;
		TestGame.Click(page.EnhanceButton);
		bool restored = TestGame.Run(() => camera.eventReceiverMask == 1 << Config.LAYER_DEFAULT);
		TestGame.Server.User.unitGrowthPoint = user.unitGrowthPoint;
		Assert.True(restored);

		// Its Plus button previews one level more: growth points to the level's exp in the table, and gold, and the stats it gives.
		TestGame.Click(page.PlusButton);
		int points = TestGame.Model<LevelMstListModel>().GetExpByRankLevel(unit.unitMst.unitLevelRank, unit.unitLevel + 1) - unit.unitExp;
		Assert.Equal("消費強化 [feb00a]" + points + "[-]Pt", page.LabelConsumePoint.text);
		int gold = int.Parse(page.LabelConsumeGold.text);
		Assert.True(gold > 0);
		string[] preview = { page.LabelAfterHp.text, page.LabelAfterAtk.text, page.LabelAfterDef.text };

		// Its Enhance button spends them; the page shows the unit a level up.
		TestGame.Click(page.EnhanceButton);
		Assert.True(TestGame.Run(() => page.EnhanceEffect.activeSelf));
		Assert.Equal(unit.unitLevel + 1 + "/", page.LabelLv.text.Substring(0, page.LabelLv.text.IndexOf('/') + 1));
		Assert.Same(page.Num_M[1], page.NumM_Obj[2].renderer.material.mainTexture);
		UnityEngine.Object.Destroy(page.gameObject);
		UserDataModel later = TestGame.ReadUser();
		Assert.Equal(user.unitGrowthPoint - points, later.unitGrowthPoint);
		Assert.Equal(user.virtualMoney - gold, later.virtualMoney);
		UnitSimpleModel enhanced = TestGame.Units().Single(u => u.unitDataId == unit.unitDataId);
		Assert.Equal(unit.unitLevel + 1, enhanced.unitLevel);
		// The stats previewed (each a gain) are the ones the server gives.
		Assert.Equal(new[] { enhanced.hp, enhanced.attack, enhanced.defense }.Zip(new[] { unit.hp, unit.attack, unit.defense }, (now, was) => "[FEB00A]" + now + "[-] [4ac11a](+" + (now - was) + ")[-]"), preview);
	}

	[Fact]
	public void LimitBreakRaisesTheMaxLevelByItsAddLevelAndTheUnitLevelsPastItsOldCap()
	{
		// Growth points and gold lent for the levels, given back at the end.
		UserDataModel user = TestGame.Server.User;
		int growth = user.unitGrowthPoint, money = user.virtualMoney;
		user.unitGrowthPoint = user.virtualMoney = 10000000;
		try {
			UnitSimpleModel unit = TestGame.Units().First(u => !u.includeParty && u.limitBreakLevel == 0 && u.limitMateriaCount == 0);
			int cap = unit.unitStatusMst.defaultMaxLevel, add = unit.unitStatusMst.addLevel;
			Func<UnitSimpleModel, EnhancementPageController> enhancement = u => {
				UnitSelectedModel selected = ScriptableObject.CreateInstance<UnitSelectedModel>();
				selected.unitModel = u;
				Singleton<DataBase>.Instance.SetModel(selected);
				Switch("enhancement_page", new EnhancementPagePretask());
				return EnhancementPage();
			};

			// On the enhancement page, Plus (a tap once its wait is over) goes up to the unit's max level and Enhance raises it there.
			EnhancementPageController page = enhancement(unit);
			while (page.PlusButton.collider.enabled) { TestGame.Click(page.PlusButton); TestGame.Run(() => false, 0.2); }
			Assert.StartsWith("[FEB00A]" + cap + "[-]/" + cap + " ", page.LabelAfterLv.text);
			TestGame.Click(page.EnhanceButton);
			Assert.True(TestGame.Run(() => page.EnhanceEffect.activeSelf));
			UnityEngine.Object.Destroy(page.gameObject);
			unit = TestGame.Units().Single(u => u.unitDataId == unit.unitDataId);
			Assert.Equal(cap, unit.unitLevel);

			// A limit materia on the item list page breaks its limit: its confirm tells the max level's rise, the master's addLevel.
			UnitSelectedModel broken = ScriptableObject.CreateInstance<UnitSelectedModel>();
			broken.unitModel = unit;
			Singleton<DataBase>.Instance.SetModel(broken);
			TestGame.Switch("item_list_page", new ItemListPagePretask(ItemListPageController.SETTINGS_RIZE_MATERIA, ItemListPageController.SEND_TYPE_USE_MATERIAL));
			MateriaData limit = TestGame.Model<UserMateriaDataModel>().userMateriaData.First(m => m.type == ItemListPageController.TYPE_LIMIT && m.num > 0);
			ItemListPageController items = TestGame.ItemListPage();
			TestGame.Click(items.Material.LimitMaterial.UIGrid.GetComponentsInChildren<MaterialBaseController>().Single(b => b.materiaData != null && b.materiaData.materiaMstId == limit.materiaMstId).gameObject);
			TestGame.Click(items.Material.LimitMaterial.Confirm1PopupOkButton);
			Assert.True(TestGame.Run(() => items.Material.LimitMaterial.Confirm3Popup.activeSelf));
			Assert.True(add > 0);
			Assert.Equal("+" + add, items.Material.LimitMaterial.Confirm3MaxLevel.text);
			UnityEngine.Object.Destroy(items.gameObject);

			// Back on the enhancement page with the broken unit, Plus goes past the old cap and Enhance gives that level.
			page = enhancement(TestGame.Model<UnitSelectedModel>().unitModel);
			Assert.Equal(cap + "/" + (cap + add), page.LabelLv.text);
			TestGame.Click(page.PlusButton);
			Assert.StartsWith("[FEB00A]" + (cap + 1) + "[-]/" + (cap + add) + " ", page.LabelAfterLv.text);
			TestGame.Click(page.EnhanceButton);
			Assert.True(TestGame.Run(() => page.EnhanceEffect.activeSelf));
			UnityEngine.Object.Destroy(page.gameObject);
			Assert.Equal(cap + 1, TestGame.Units().Single(u => u.unitDataId == unit.unitDataId).unitLevel);
		} finally {
			user.unitGrowthPoint = growth;
			user.virtualMoney = money;
		}
	}

	// The enhancement page as its prefab holds it (its unit card, Plus button's long press, gauge, level-up digits, camera), for the unit
	// selected; past the help a first visit opens.
	static EnhancementPageController EnhancementPage()
	{
		EnhancementPageController page = TestGame.Prefab<EnhancementPageController>(p => {
			p.UnitBase = TestGame.Card().gameObject;
			p.PlusButton.AddComponent<LongPressTrigger>();
			TestGame.Child(p.PtBar, "Foreground", typeof(UISprite));
			p.PtBar.AddComponent<UISlider>();
			p.Num_S = p.Num_M = Enumerable.Range(0, 10).Select(n => new Texture2D(1, 1)).ToArray();
			foreach (GameObject digit in p.NumS_Obj.Concat(p.NumM_Obj)) digit.AddComponent<MeshRenderer>().material = new Material();
			p.NGUICamera.AddComponent<UICamera>();
			p.HelpWindow.SetActive(false);
			p.EnhanceEffect.SetActive(false);
		});
		if (page.HelpWindow.activeSelf) TestGame.Click(page.HelpCloseButton);
		return page;
	}

	// The evolution page's prefab: the material slots' covers, the gauges' segments, the Evolve button's label, the card it shows.
	static void EvolutionPrefab(EvolutionMaterialCardSelectionPageController page)
	{
		page.NGUICamera.AddComponent<UICamera>();
		page.UnitBase = TestGame.Card().gameObject;
		new GameObject("Background").transform.parent = page.EvolutionButton.transform;
		new GameObject("Label", typeof(UIGradientLabel)).transform.parent = page.EvolutionButton.transform.GetChild(0);
		foreach (UISprite material in page.SpriteMaterial) new GameObject("Transparent_Black").transform.parent = material.transform;
		foreach (GameObject gauge in new[] { page.Skill1, page.Skill2, page.Skill3, page.Skill4, page.Skill5, page.Skill6, page.SkillAfter1, page.SkillAfter2, page.SkillAfter3, page.SkillAfter4, page.SkillAfter5, page.SkillAfter6 }) {
			for (int i = 0; i < 4; i++) new GameObject(i.ToString(), typeof(UISprite)).transform.parent = gauge.transform;
		}
	}

	[Fact]
	public void EvolutionUsesUpItsMaterialsAndIsRefusedWithoutThem()
	{
		Switch("evolution_base_card_selection_page", new EvolutionPagePretask());
		UnitSimpleModel[] bases = TestGame.Model<UnitListModel>().unitList.Where(u => u.unitMst.evolutionUnitId != 0).Take(2).ToArray();
		Assert.Equal(2, bases.Length);
		foreach (UnitSimpleModel u in bases.Where(u => u.unitLevel < u.unitMst.evolutionableLevel)) {
			int points = TestGame.Model<LevelMstListModel>().GetExpByRankLevel(u.unitMst.unitLevelRank, u.unitMst.evolutionableLevel) - u.unitExp;
			TestGame.Call<UnitPowerUpRes>(done => MsgPackDataAPI.CreateConnection<UnitPowerUpRes>("/unit/power_up?unit_data_id=" + u.unitDataId + "&unit_growth_point=" + points, done));
		}
		// The base card list (read again, at the levels raised) opens the material page of the card tapped.
		Func<UnitSimpleModel, EvolutionMaterialCardSelectionPageController> choose = u => {
			Switch("evolution_base_card_selection_page", new EvolutionPagePretask());
			EvolutionBaseCardSelectionPageController list = TestGame.Prefab<EvolutionBaseCardSelectionPageController>(p => {
				p.UnitBase = TestGame.Card().gameObject;
				CardGrid(p.UIGrid);
			});
			TestGame.Click(list.UIGrid.GetComponentsInChildren<UnitBaseController>().Single(c => c.UnitModel.unitDataId == u.unitDataId).gameObject);
			Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "evolution_material_card_selection_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
			UnityEngine.Object.Destroy(list.gameObject);
			return TestGame.Prefab<EvolutionMaterialCardSelectionPageController>(EvolutionPrefab);
		};

		// The material page of the first card tapped: the materials its master needs and the user's stock (the seed holds three of the two needed), all conditions met.
		EvolutionMaterialCardSelectionPageController page = choose(bases[0]);
		UnitEvolutionDetailModel detail = TestGame.Model<UnitEvolutionDetailModel>();
		Assert.Equal(bases[0].unitDataId, detail.unitData.unitDataId);
		UnitEvolutionMaterialDataModel need = detail.unitData.unitMst.unitLostEvolutionMaterial.Single();
		int stock = detail.GetEvolutionMaterialById(need.evolutionMaterialMstId).num;
		Assert.InRange(stock, need.num, 2 * need.num - 1);
		int gold = TestGame.ReadUser().virtualMoney;
		if (page.HelpWindow.activeSelf) TestGame.Click(page.HelpCloseButton);	// the help a first visit opens
		Assert.True(page.EvolutionConditions.LvOK.activeSelf && page.EvolutionConditions.BaseOK.activeSelf && page.EvolutionConditions.GoldOK.activeSelf);
		Assert.Equal((need.num * need.evolutionMaterialMst.gold).ToString(), page.LabelConsumeGold.text);
		Assert.True(page.EvolutionButton.collider.enabled);

		// Its Evolve button evolves the unit and opens the effect page, which shows it.
		TestGame.Click(page.EvolutionButton);
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "evolution_effect_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		page.gameObject.SetActive(false);	// suspended by the switch
		Assert.Equal(bases[0].unitMst.evolutionUnitId, TestGame.Units().Single(u => u.unitDataId == bases[0].unitDataId).unitMstId);
		Assert.Equal(gold - need.num * need.evolutionMaterialMst.gold, TestGame.ReadUser().virtualMoney);
		EvolutionEffectPageController effect = TestGame.Prefab<EvolutionEffectPageController>();
		Assert.True(effect.Effect.activeSelf);
		Assert.Equal(1, effect.UnitParentTrans.childCount);
		UnityEngine.Object.Destroy(effect.gameObject);
		UnityEngine.Object.Destroy(page.gameObject);
		TestGame.Switch("evolution_material_page", new EvolutionMaterialPagePretask());
		Assert.Equal(stock - need.num, TestGame.Model<UserEvolutionMaterialDataModel>().userEvolutionMaterialData.Single(m => m.evolutionMaterialMstId == need.evolutionMaterialMstId).num);

		// Too few left for the second: its page shows the materials missing and turns the Evolve button off, taking its tap away.
		page = choose(bases[1]);
		EngineLoop.RunFrame();	// past the frame the page's own registration waits
		EngineLoop.RunFrame();
		Assert.True(page.EvolutionConditions.BaseNO.activeSelf);
		Assert.False(page.EvolutionButton.collider.enabled);
		Assert.Null(page.EvolutionButton.GetComponent<UICustomButtonMessage>());
		UnityEngine.Object.Destroy(page.gameObject);
		Assert.Equal(bases[1].unitMstId, TestGame.Units().Single(u => u.unitDataId == bases[1].unitDataId).unitMstId);
	}

	[Fact]
	public void UnionConfirmedOnTheUnitListRunsOnTheUnionPageByTheListsCount()
	{
		// The base list, as the footer's union button opens it; the list page as its root opens it after the pretask (Init), a card
		// for each unit from the grid's pooled cards.
		UnitListProperties.Mode = UnitListProperties.UnitListMode.UnionBaseSelect;
		Switch("unit_list_page", new UnitListPretask());
		UnitSimpleModel[] free = TestGame.Model<UnitListModel>().unitList.Where(u => !u.includeParty && u.unitMst.evolutionUnitId == 0).ToArray();
		UnitSimpleModel unit = free.First(u => free.Count(x => x.unitMstId == u.unitMstId) > 1), material = free.First(u => u != unit && u.unitMstId == unit.unitMstId);
		UnitListPageController list = TestGame.Prefab<UnitListPageController>(l => {
			l.UnitBase = TestGame.Card().gameObject;
			foreach (Component part in new Component[] { l.UnitCounter, l.UnitListConfirmPopup, l.UnitDetail }) TestGame.Fill(part);
			l.UnitCounter.LblTitle = TestGame.Parts<UILabel>(l.UnitCounter, "LblTitle", UnitListProperties.UnitCounterTitles.Length);
			for (int i = 0; i < 5; i++) TestGame.Child(l.UnitListConfirmPopup.PopupGrid, "Slot" + i);
			TestGame.Fill(l.UnitListConfirmPopup.AttentionPopup.AddComponent<UnitListConfirmPopup>());
			l.UnitListConfirmPopup.AttentionPopup.SetActive(false);
			l.UIGrid.transform.parent = TestGame.Child(l.gameObject, "Panel", typeof(UIPanel), typeof(UIDraggablePanel)).transform;
			l.UIGrid.AddComponent<UIGrid>().cellHeight = 10;
			l.UIGrid.AddComponent<UIWrapContent>();
			foreach (UnitSimpleModel u in TestGame.Model<UnitListModel>().unitList) NGUITools.AddChild(l.UIGrid, l.UnitBase).SetActive(true);
		});
		Func<UnitSimpleModel, GameObject> card = u => list.UIGrid.GetComponentsInChildren<UnitBaseController>().Single(c => c.UnitModel.unitDataId == u.unitDataId).gameObject;
		list.Init();
		UnitUnionPageController page = null;
		Action union = () => {
			Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "unit_union_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
			list.gameObject.SetActive(false);	// suspended by the switch
			page = TestGame.Prefab<UnitUnionPageController>(p => {
				p.UnitBase = TestGame.Card().gameObject;
				p.PlusButtons = TestGame.Parts<UISprite>(p, "Plus", 3).Select(b => b.gameObject).ToArray();
				p.MinusButtons = TestGame.Parts<UISprite>(p, "Minus", 3).Select(b => b.gameObject).ToArray();
				p.LabelHp = TestGame.Parts<UILabel>(p, "Hp", 7);
				p.LabelAttack = TestGame.Parts<UILabel>(p, "Attack", 7);
				p.LabelDefense = TestGame.Parts<UILabel>(p, "Defense", 7);
				p.LabelLimitBreak = TestGame.Parts<UILabel>(p, "LimitBreak", 8);
				TestGame.Child(p.FuriwakeButton, "Label", typeof(UIGradientLabel));
				TestGame.Child(p.LimitBreakPopup, "Window/Unit");
			});
			page.Init();
		};

		// The base's card opens the union page for it; its material list button opens the list again for the materials.
		TestGame.Click(card(unit));
		union();
		Assert.Same(unit, UnitListProperties.SelectedModel);
		Assert.NotNull(TestGame.Model<UnitUnionMstModel>());
		TestGame.Click(page.UnionListButton);
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "unit_list_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		UnityEngine.Object.Destroy(page.gameObject);
		list.gameObject.SetActive(true);
		list.Init();

		// The material's card counts it in the counter, whose button opens the confirm popup; its OK runs the union on the union page.
		TestGame.Click(card(material));
		int points = UnitListProperties.maybeGetUnionPoint, cost = UnitListProperties.consumePt, growth = TestGame.ReadUser().unitGrowthPoint;
		Assert.True(points > 0);
		Assert.Equal("[ffcc00]1[-]/5", list.UnitCounter.LblUnitCnt.text);
		Assert.Equal(points.ToString(), list.UnitCounter.LblCurrentPt[0].text);
		TestGame.Click(list.UnitCounter.ButtonOk);
		Assert.True(list.UnitListConfirmPopup.gameObject.activeSelf);
		Assert.Same(material, list.UnitListConfirmPopup.PopupGrid.GetComponentInChildren<UnitBaseController>().UnitModel);
		TestGame.Click(list.UnitListConfirmPopup.ButtonOk);
		// A material of high rarity or already enhanced (what earlier tests left) is warned of first, and the warning's OK goes on.
		bool warned = material.unitMst.rarity >= 4 || material.extendHpLv + material.extendAttackLv + material.extendDefenseLv > 0;
		Assert.Equal(warned, list.UnitListConfirmPopup.AttentionPopup.activeSelf);
		if (warned) list.UnitListConfirmPopup.OnAttentionOkClicked();
		union();
		UnityEngine.Object.Destroy(list.gameObject);

		UnitSimpleModel after = TestGame.Model<UnitUnionResultModel>().afterBaseUnitData;
		Assert.Equal(unit.extendPoint + points, after.extendPoint);
		Assert.Equal(unit.limitBreakLevel + 1, after.limitBreakLevel);
		Assert.Equal(growth - cost, TestGame.Model<UserDataModel>().unitGrowthPoint);
		Assert.DoesNotContain(TestGame.Units(), u => u.unitDataId == material.unitDataId);

		// The page's Init shows the result against the unit before: the limit break popup holds the united unit; past it and the result,
		// the page shows the united unit.
		Assert.Equal(unit.extendPoint.ToString(), page.UnionSkillLabel.text);
		Assert.Equal("[4ac11a]" + after.extendPoint + "[-]", page.UnionSkillUpLabel.text);
		Assert.Equal("[4ac11a]" + after.limitBreakLevel + "[-]", page.GenkaiUpLabel.text);
		Assert.Same(after, page.LimitBreakPopup.GetComponentsInChildren<UnitBaseController>(true).Single().UnitModel);
		TestGame.Click(page.LimitBreakPopupOkButton);
		Assert.True(TestGame.Run(() => page.AnimationGroup.activeSelf));
		TestGame.Click(page.TouchScreenForAnimation);
		Assert.Equal(after.extendPoint.ToString(), page.ExperiencePointLabel.text);
		UnityEngine.Object.Destroy(page.gameObject);
	}

	[Fact]
	public void FootersUnionButtonOpensTheUnitListWithEveryUnit()
	{
		TestGame.Switch("home_page", new HomePagePretask(false));
		// Nothing has read the union table yet, as at the start.
		Singleton<DataBase>.Instance.DeleteModel<UnitUnionMstModel>();
		FooterMenuPageController footer = TestGame.FooterPage();
		TestGame.Click(footer.UnitButtonArray[(int)FooterMenuUtility.UnitButtonType.Union]);
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "unit_list_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		UnityEngine.Object.Destroy(footer.transform.root.gameObject);

		// The list page as its root opens it after the pretask (Init): a card for each unit, from the grid's pooled cards.
		UnitListModel units = TestGame.Model<UnitListModel>();
		Func<bool, UnitListPageController> open = pooled => TestGame.Prefab<UnitListPageController>(l => {
			l.UnitBase = TestGame.Card().gameObject;
			foreach (Component part in new Component[] { l.UnitCounter, l.UnitListConfirmPopup, l.UnitDetail }) TestGame.Fill(part);
			l.UnitCounter.LblTitle = TestGame.Parts<UILabel>(l.UnitCounter, "LblTitle", UnitListProperties.UnitCounterTitles.Length);
			l.UIGrid.transform.parent = TestGame.Child(l.gameObject, "Panel", typeof(UIPanel), typeof(UIDraggablePanel)).transform;
			l.UIGrid.AddComponent<UIGrid>().cellHeight = 10;
			l.UIGrid.AddComponent<UIWrapContent>();
			if (pooled) foreach (UnitSimpleModel u in units.unitList) NGUITools.AddChild(l.UIGrid, l.UnitBase).SetActive(true);
		});
		UnitListPageController list = open(true);
		list.Init();
		Assert.Equal("ユニット統合", list.Title.text);
		UnitBaseController[] cards = list.UIGrid.GetComponentsInChildren<UnitBaseController>();
		Assert.Equal(units.unitList.Where(u => u.isVisible).Select(u => u.unitDataId), cards.Select(c => c.UnitModel.unitDataId));
		Assert.True(cards.Length > 1);
		UnityEngine.Object.Destroy(list.gameObject);
		// Opened with no pooled cards, the page makes its own, each showing its unit.
		list = open(false);
		list.Init();
		Assert.Equal(units.unitList.Where(u => u.isVisible).Select(u => (int?)u.unitDataId), list.UIGrid.GetComponentsInChildren<UnitBaseController>().Select(c => c.UnitModel?.unitDataId));
		UnityEngine.Object.Destroy(list.gameObject);
	}

	[Fact]
	public void SaleRemovesTheUnitsAndAddsTheirGold()
	{
		Switch("unit_sale_page", new UnitSalePretask());
		int gold = TestGame.ReadUser().virtualMoney;
		// The sale page as its prefab holds it: the card grid, a slot in the confirm popup for each unit chosen, the popups hidden.
		UnitSalePageController page = TestGame.Prefab<UnitSalePageController>(p => {
			p.UnitBase = TestGame.Card().gameObject;
			CardGrid(p.UIGrid);
			for (int i = 0; i < 10; i++) TestGame.Child(p.PopupGrid, "Slot" + i);
			foreach (GameObject window in new[] { p.ConfirmWindow, p.AlertWindow, p.AttentionWindow, p.CommitWindow }) window.SetActive(false);
		});
		UnitBaseController[] cards = page.UIGrid.GetComponentsInChildren<UnitBaseController>();
		Assert.True(TestGame.Run(() => cards.Any(c => c.GetComponent<UICustomButtonMessage>() != null)));
		// A party member's card is shown as not for sale and takes no taps.
		UnitBaseController member = cards.First(c => c.UnitModel.includeParty);
		Assert.True(member.DisableSprite.activeSelf);
		Assert.Contains("パーティ加入中", member.DisableLabel.text);
		Assert.Null(member.GetComponent<UICustomButtonMessage>());

		// A card tapped is chosen, the page totals its price; Sale opens the confirm popup and its OK sells.
		UnitBaseController card = cards.Last(c => c.GetComponent<UICustomButtonMessage>() != null && c.UnitModel.unitMst.rarity < 4 && c.UnitModel.limitBreakLevel + c.UnitModel.extendHpLv + c.UnitModel.extendAttackLv + c.UnitModel.extendDefenseLv == 0);
		UnitSimpleModel sold = card.UnitModel;
		TestGame.Click(card.gameObject);
		Assert.Equal(sold.sellInfo.virtualMoney.ToString(), page.LabelGold.text);
		Assert.True(page.SaleButton.collider.enabled);
		TestGame.Click(page.SaleButton);
		Assert.True(page.ConfirmWindow.activeSelf);
		Assert.Same(sold, page.PopupGrid.GetComponentInChildren<UnitBaseController>().UnitModel);
		TestGame.Click(page.OKButton);
		Assert.True(TestGame.Run(() => page.CommitWindow.activeSelf));
		Assert.False(page.ConfirmWindow.activeSelf);
		Assert.DoesNotContain(page.UIGrid.GetComponentsInChildren<UnitBaseController>(), c => c.UnitModel.unitDataId == sold.unitDataId);
		UnityEngine.Object.Destroy(page.gameObject);
		Assert.DoesNotContain(TestGame.Units(), u => u.unitDataId == sold.unitDataId);
		Assert.Equal(gold + sold.sellInfo.virtualMoney, TestGame.ReadUser().virtualMoney);
		Assert.Equal(gold + sold.sellInfo.virtualMoney, TestGame.Model<UserDataModel>().virtualMoney);

		// A unit tapped on the unit list opens its detail page as its prefab holds it.
		System.Func<System.Func<UnitSimpleModel, bool>, UnitDetailPageController> detailOf = pick => {
			Switch("unit_top_page", new UnitTopPretask(false));
			UnitBaseController unitCard = TestGame.Card();
			unitCard.UnitModel = TestGame.Model<UnitListModel>().unitList.First(pick);
			GameObject list = new GameObject("unit_top_page");
			list.SetActive(false);
			list.AddComponent<UnitTopPageController>().OnUnitDetailButtonClicked(unitCard.gameObject);
			Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().PageName == "unit_detail_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
			UnityEngine.Object.Destroy(list);
			UnityEngine.Object.Destroy(unitCard.gameObject);
			return TestGame.Prefab<UnitDetailPageController>(TestGame.UnitDetailPrefab);
		};

		// A party member's detail page turns its Sale button off; a sale sent from its sale window anyway is refused: the
		// window stays open for another try and the unit is kept.
		UnitDetailPageController detail = detailOf(u => u.includeParty);
		UnitSimpleModel kept = TestGame.Model<UnitSelectedModel>().unitModel;
		Assert.False(detail.SaleButton.collider.enabled);
		TestGame.Click(detail.SaleButton);
		Assert.True(detail.SaleWindow.Window.activeSelf);
		TestGame.Click(detail.SaleWindow.SaleButton);
		Assert.True(TestGame.Run(() => detail.SaleWindow.SaleButton.collider.enabled));
		Assert.True(detail.SaleWindow.Window.activeSelf);
		Assert.False(detail.SaleWindow.ConfirmationWindow.activeSelf);
		UnityEngine.Object.Destroy(detail.gameObject);
		Assert.Contains(TestGame.Units(), u => u.unitDataId == kept.unitDataId);

		// A spare unit sells from its detail page's sale window: the done window opens and the game's own gold gains its price.
		detail = detailOf(u => !u.includeParty && u.unitMst.rarity < 4);
		UnitSimpleModel spare = TestGame.Model<UnitSelectedModel>().unitModel;
		gold = TestGame.Model<UserDataModel>().virtualMoney;
		TestGame.Click(detail.SaleButton);
		TestGame.Click(detail.SaleWindow.SaleButton);
		Assert.True(TestGame.Run(() => detail.SaleWindow.ConfirmationWindow.activeSelf));
		UnityEngine.Object.Destroy(detail.gameObject);
		Assert.Equal(gold + spare.sellInfo.virtualMoney, TestGame.Model<UserDataModel>().virtualMoney);
		Assert.DoesNotContain(TestGame.Units(), u => u.unitDataId == spare.unitDataId);
	}
}
