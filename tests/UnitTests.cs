using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class UnitTests
{
	static UnitSimpleModel[] Units() => TestGame.Call<UnitListRes>(done => MsgPackDataAPI.CreateConnection<UnitListRes>("/unit/get_unit_list", done)).unitList.unitList;

	// A page switch whose pretask reads the units and parties afresh (other tests change them on the server).
	static void Switch(string page, ConnectionTask pretask)
	{
		Singleton<DataBase>.Instance.DeleteModel<UnitListModel>();
		Singleton<DataBase>.Instance.DeleteModel<PartyModel[]>();
		TestGame.Switch(page, pretask);
	}

	static UserDataModel User() => TestGame.Call<UserDataRes>(done => MsgPackDataAPI.CreateConnection<UserDataRes>("/user", done)).user;

	// A page controller as its prefab holds it: empty public widget and object fields get blank ones (buttons with a collider and a sprite), then set up.
	static T Page<T>(Action<T> setup = null) where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T page = go.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (f.GetValue(page) as UnityEngine.Object != null) continue;
			GameObject part = new GameObject(f.Name);
			part.transform.parent = go.transform;
			if (f.FieldType == typeof(GameObject)) {
				part.AddComponent<BoxCollider>();
				part.AddComponent<UISprite>();
				f.SetValue(page, part);
			} else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) {
				f.SetValue(page, part.AddComponent(f.FieldType));
			}
		}
		if (setup != null) setup(page);
		go.SetActive(true);
		return page;
	}

	[Fact]
	public void UnitListsLoadAndTheGamesSortFiltersAndOrdersThem()
	{
		Switch("unit_top_page", new UnitTopPretask(false));
		UnitSimpleModel[] served = Units();
		Assert.Equal(served.Select(u => u.unitDataId).OrderBy(id => id), TestGame.Model<UnitListModel>().unitList.Select(u => u.unitDataId).OrderBy(id => id));

		TestGame.Switch("unit_list_page", new UnitListPretask());
		// The sort page's choice broadcast to the pages beside it: fire units only (filter 5), rarest first (order 3).
		UnitListPageController page = Page<UnitListPageController>();
		GameObject pages = new GameObject("pages");
		page.transform.parent = pages.transform;
		pages.BroadcastMessage("ExecuteSortMessage", new[] { 5, 3 }, SendMessageOptions.DontRequireReceiver);
		UnityEngine.Object.Destroy(pages);
		UnitListModel list = TestGame.Model<UnitListModel>();
		int[] fire = { (int)UnitBaseController.UnitAttribute.Fire, (int)UnitBaseController.UnitAttribute.Flame };
		Assert.Equal(served.Count(u => fire.Contains(u.unitMst.attribute)), list.VisibleLength);
		Assert.All(list.unitList.Where(u => u.isVisible), u => Assert.Contains(u.unitMst.attribute, fire));
		int[] rarity = list.unitList.Select(u => u.unitMst.rarity).ToArray();
		Assert.Equal(rarity.OrderByDescending(r => r), rarity);
		UIUnitSortUtility.SortUnits(0, 0);
		Assert.Equal(served.Length, list.VisibleLength);
	}

	[Fact]
	public void CollectionListsTheOwnedUnitsAndItsEntryOpensTheDetailWithStories()
	{
		TestGame.Switch("menu_unitlist_page", new MenuUnitlistPagePretask());
		CollectionListModel collection = TestGame.Model<CollectionListModel>();
		Assert.Equal(Units().Select(u => u.unitMstId).Distinct().OrderBy(id => id), collection.collectionList.Select(c => c.unitDetail.unitMstId));
		Assert.True(collection.unitMstSortList.Length >= collection.collectionList.Length);

		// A tapped book entry goes to the unit detail page, whose pretask loads the unit's stories.
		GameObject book = new GameObject("book");
		book.AddComponent<BookBaseController>().model = collection.collectionList[0];
		MenuUnitlistPageController list = Page<MenuUnitlistPageController>();
		list.OnUnitClicked(book);
		UnityEngine.Object.Destroy(list.gameObject);
		Assert.True(TestGame.Run(() => TestGame.Model<UnitStoryMstModel[]>() != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		Assert.Same(collection.collectionList[0], TestGame.Model<UnitSelectedModel>().collectionModel);
		UnitStoryMstModel[] stories = TestGame.Model<UnitStoryMstModel[]>();
		Assert.NotEmpty(stories);
		Assert.Equal(3, stories[0].userQuestState);

		// The detail page's story button (named by the story's quest) plays its lines a tap each, then the detail page opens again.
		UnitDetailPageController detail = Page<UnitDetailPageController>(p => p.NGUICamera.AddComponent<UICamera>());
		detail.OnStoryButtonClicked(new GameObject(stories[0].questId.ToString()));
		Assert.True(TestGame.Run(() => UnitDetailPageController.IsShowUnitStoryConversation && FooterMenuRuntimeModel.Get().PageName == "conversation_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		UnityEngine.Object.Destroy(detail.gameObject);
		Singleton<DataBase>.Instance.DeleteModel<StoryMstModel>();
		ConversationPageController talk = Page<ConversationPageController>(p => {
			p.Icon.AddComponent<TweenScale>();
			p.blackFadeEffect.AddComponent<TweenAlpha>().onFinished.Add(new EventDelegate(p.OnFadeFinished));
		});
		EngineLoop.RunFrame();
		var lines = new System.Collections.Generic.List<string>();
		Assert.True(TestGame.Run(() => {
			if (!UnitDetailPageController.IsShowUnitStoryConversation) return FooterMenuRuntimeModel.Get().PageName == "unit_detail_page" && !Singleton<PageSwitchManager>.Instance.IsPageSwitching();
			if (talk.LabelContent.GetComponent<CustomTypewriterEffect>() == null && !lines.Contains(talk.LabelContent.text)) lines.Add(talk.LabelContent.text);
			if (talk.NGUICamera.eventReceiverMask != 1 << Config.LAYER_NONE) talk.OnFrameButtonClicked();
			return false;
		}));
		UnityEngine.Object.Destroy(talk.gameObject);
		Assert.Equal(TestGame.Model<SerifListModel>().serifList.Select(l => l.serif), lines);
	}

	[Fact]
	public void PartyEditSavesTheChangedPartyAndALaterReadShowsIt()
	{
		Switch("party_edit_page", new PartyEditPagePretask(1));
		PartyModel[] before = TestGame.Model<PartyModel[]>();
		Assert.Equal(5, before.Length);
		Assert.All(before, p => Assert.Equal(5, p.partyUnit.Length));

		// A unit picked on the card selection page for party 2's first slot: back on the edit page its whole data is read.
		TestGame.Switch("party_card_selection_page", new PartyCardSelectionPagePretask());
		UnitSimpleModel pick = TestGame.Model<UnitListModel>().unitList.First(u => before[1].partyUnit.All(m => m.unitDataId != u.unitDataId));
		PartyEditRuntimeModel runtime = ScriptableObject.CreateInstance<PartyEditRuntimeModel>();
		runtime.UnitModel = pick;
		Singleton<DataBase>.Instance.SetModel(runtime);
		Singleton<DataBase>.Instance.SetModel(new UnitSelectedModel { unitModel = pick });
		PartyEditPageController.InChangeUnit = new GameObject("slot");
		TestGame.Switch("party_edit_page", new PartyEditPagePretask(2, true));
		PartyEditPageController.InChangeUnit = null;
		Assert.NotSame(pick, runtime.UnitModel);
		Assert.Equal(pick.unitDataId, runtime.UnitModel.unitDataId);

		// Sent as OnUpdateParty builds it: the changed party with its slots, the others with five empty slots.
		PartyModel[] save = before.Select(p => new PartyModel { partyDataId = p.partyDataId, partyName = p.partyName, partyUnit = new PartyUnitModel[5] }).ToArray();
		save[1].partyChanged = 1;
		save[1].partyUnit = before[1].partyUnit.Select(m => new PartyUnitModel { unitDataId = m.unitDataId, unitOrder = m.unitOrder }).ToArray();
		save[1].partyUnit[0] = new PartyUnitModel { unitDataId = pick.unitDataId, isLeaderUnit = 1 };
		Assert.True(TestGame.Call<PartyRes>(done => MsgPackDataAPI.CreatePostConnection<SavePartiesReq, PartyRes>("/party/saveParties", new SavePartiesReq(save), done)).header.IsSuccess());

		Switch("party_edit_page", new PartyEditPagePretask(1));
		PartyModel[] after = TestGame.Model<PartyModel[]>();
		Assert.Equal(pick.unitDataId, after[1].partyUnit[0].unitDataId);
		Assert.Equal(1, after[1].partyUnit[0].isLeaderUnit);
		Assert.Equal(before[0].partyUnit.Select(m => m.unitDataId), after[0].partyUnit.Select(m => m.unitDataId));
	}

	[Fact]
	public void EnhancementRaisesTheLevelAtTheCostThePagePreviews()
	{
		Switch("enhancement_page", new EnhancementPagePretask());
		UnitSimpleModel unit = TestGame.Model<UnitListModel>().unitList.First(u => u.unitLevel < 10);
		Singleton<DataBase>.Instance.SetModel(new UnitSelectedModel { unitModel = unit });
		UserDataModel user = User();

		// The page's preview of one level more (growth points to the level's exp in the table, and gold), from the labels its Init fills.
		EnhancementPageController page = Page<EnhancementPageController>();
		page.LabelLv.text = unit.unitLevel + "/" + unit.unitStatusMst.defaultMaxLevel;
		page.LabelHp.text = unit.hp.ToString();
		page.LabelAtk.text = unit.attack.ToString();
		page.LabelDef.text = unit.defense.ToString();
		page.CheckEnhancement(unit.unitLevel + 1);
		UnityEngine.Object.Destroy(page.gameObject);
		int points = TestGame.Model<LevelMstListModel>().GetExpByRankLevel(unit.unitMst.unitLevelRank, unit.unitLevel + 1) - unit.unitExp;
		Assert.Equal("消費強化 [feb00a]" + points + "[-]Pt", page.LabelConsumePoint.text);
		int gold = int.Parse(page.LabelConsumeGold.text);
		Assert.True(gold > 0);

		// The call the enhance button sends.
		UnitPowerUpRes res = TestGame.Call<UnitPowerUpRes>(done => MsgPackDataAPI.CreateConnection<UnitPowerUpRes>(string.Format("/unit/power_up?unit_data_id={0}&unit_growth_point={1}&ts={2}", unit.unitDataId, points, DateTimeUtility.GetUnixTimeStampNow()), done));
		Assert.Equal(unit.unitLevel + 1, res.powerUp.unitData.unitLevel);
		UserDataModel later = User();
		Assert.Equal(user.unitGrowthPoint - points, later.unitGrowthPoint);
		Assert.Equal(user.virtualMoney - gold, later.virtualMoney);
		Assert.Equal(unit.unitLevel + 1, Units().Single(u => u.unitDataId == unit.unitDataId).unitLevel);
	}

	static UnitEvolutionDetailRes Evolve(UnitSimpleModel unit) => TestGame.Call<UnitEvolutionDetailRes>(done => MsgPackDataAPI.CreateConnection<UnitEvolutionDetailRes>("/unit/evolution?unit_data_id=" + unit.unitDataId, done));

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

		// The material page of the first: the materials its master needs and the user's stock (the seed holds three of the two needed).
		Singleton<DataBase>.Instance.SetModel(new UnitSelectedModel { unitModel = bases[0] });
		TestGame.Switch("evolution_material_card_selection_page", new EnvolutionMaterialCardSelectionPagePretask());
		UnitEvolutionDetailModel detail = TestGame.Model<UnitEvolutionDetailModel>();
		UnitEvolutionMaterialDataModel need = detail.unitData.unitMst.unitLostEvolutionMaterial.Single();
		int stock = detail.GetEvolutionMaterialById(need.evolutionMaterialMstId).num;
		Assert.InRange(stock, need.num, 2 * need.num - 1);
		int gold = User().virtualMoney;

		UnitEvolutionDetailRes done1 = Evolve(bases[0]);
		Assert.True(done1.header.IsSuccess());
		Assert.Equal(bases[0].unitMst.evolutionUnitId, Units().Single(u => u.unitDataId == bases[0].unitDataId).unitMstId);
		Assert.Equal(gold - need.num * need.evolutionMaterialMst.gold, User().virtualMoney);
		TestGame.Switch("evolution_effect_page", new EvolutionEffectPagePretask());
		TestGame.Switch("evolution_material_page", new EvolutionMaterialPagePretask());
		Assert.Equal(stock - need.num, TestGame.Model<UserEvolutionMaterialDataModel>().userEvolutionMaterialData.Single(m => m.evolutionMaterialMstId == need.evolutionMaterialMstId).num);

		// Too few left for the second: refused in the header, the unit stays as it was.
		UnitEvolutionDetailRes refused = Evolve(bases[1]);
		Assert.False(refused.header.IsSuccess());
		Assert.Equal(bases[1].unitMstId, Units().Single(u => u.unitDataId == bases[1].unitDataId).unitMstId);
	}

	[Fact]
	public void UnionConfirmedOnTheUnitListRunsOnTheUnionPageByTheListsCount()
	{
		UnitSimpleModel[] free = Units().Where(u => !u.includeParty && u.unitMst.evolutionUnitId == 0).ToArray();
		UnitSimpleModel unit = free.First(u => free.Count(x => x.unitMstId == u.unitMstId) > 1), material = free.First(u => u != unit && u.unitMstId == unit.unitMstId);
		UnitListProperties.SelectedModel = unit;
		UnitListProperties.DoUnion = false;
		TestGame.Switch("unit_union_page", new UnitUnionPagePretask());
		Assert.NotNull(TestGame.Model<UnitUnionMstModel>());

		// Materials chosen on the unit list; its confirm popup sets DoUnion and opens the union page.
		TestGame.Switch("unit_list_page", new UnitListPretask());
		UnitListProperties.clearSelectList();
		UnitListProperties.addSelectList(material);
		int points = UnitListProperties.maybeGetUnionPoint, cost = UnitListProperties.consumePt, growth = User().unitGrowthPoint;
		Assert.True(points > 0);
		UnitListProperties.DoUnion = true;
		TestGame.Switch("unit_union_page", new UnitUnionPagePretask());

		UnitSimpleModel after = TestGame.Model<UnitUnionResultModel>().afterBaseUnitData;
		Assert.Equal(unit.extendPoint + points, after.extendPoint);
		Assert.Equal(unit.limitBreakLevel + 1, after.limitBreakLevel);
		Assert.True(UnitUnionPageController.playAnimation);
		Assert.Equal(growth - cost, TestGame.Model<UserDataModel>().unitGrowthPoint);
		Assert.DoesNotContain(Units(), u => u.unitDataId == material.unitDataId);
	}

	[Fact]
	public void SaleRemovesTheUnitsAndAddsTheirGold()
	{
		Switch("unit_sale_page", new UnitSalePretask());
		UnitSimpleModel sold = TestGame.Model<UnitListModel>().unitList.Last(u => !u.includeParty);
		int gold = User().virtualMoney;

		// What the page's OK button sends: the sale, then the unit list again.
		UnitSellResultModel result = null;
		GroupConnectionTask task = new GroupConnectionTask();
		task.AddRequestToServer<UnitSellUnitRequest, UnitSellResultModel>(r => result = r, false).SetUnitIds(new[] { sold.unitDataId.ToString() });
		task.AddRequestToServer<UnitGetUnitListRequest, UnitListModel>(null);
		task.Enqueue(PageSwitchManager.Effect.Loading);
		Assert.True(TestGame.Run(() => result != null && TestGame.Model<UnitListModel>() != null));
		Assert.Equal(sold.sellInfo.virtualMoney, result.sellResult.virtualMoney);

		Assert.DoesNotContain(Units(), u => u.unitDataId == sold.unitDataId);
		Assert.Equal(gold + sold.sellInfo.virtualMoney, User().virtualMoney);

		// A unit in a party is not sold (the detail page's sale call): refused in the header, kept.
		UnitSimpleModel member = Units().First(u => u.includeParty);
		Assert.False(TestGame.Call<UnitSellResultRes>(done => MsgPackDataAPI.CreateConnection<UnitSellResultRes>("/unit/sell_unit?unit_data_ids=" + member.unitDataId, done)).header.IsSuccess());
		Assert.Contains(Units(), u => u.unitDataId == member.unitDataId);
	}
}
