using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

public class SummonShopTests
{
	// A page's parts as its prefab held them: hidden until the page shows them.
	static void Hide(Component page)
	{
		foreach (Transform part in page.transform) part.gameObject.SetActive(false);
	}

	// The summon top page as its prefab held it, not woken, with the scene's NetUICon.
	static SummonTopPageController SummonTop() => TestGame.Prefab<SummonTopPageController>(top => {
		Hide(top);
		top.NetUICon = UnityEngine.Object.FindObjectOfType<NetUIController>();
	}, wake: false);

	static bool Idle()
	{
		return !Singleton<PageSwitchManager>.Instance.IsPageSwitching();
	}

	// The data the summon web page posts through WebviewExecutor when a summon button is pressed.
	static JSONObject SummonData(int id, int num, string type)
	{
		string name = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("Summon " + id));
		return JSONObject.Parse("{\"summon_mst_id\":" + id + ",\"num\":" + num + ",\"price\":" + 5 * num + ",\"can_exec\":true,\"type\":\"" + type + "\",\"name\":\"" + name + "\"}");
	}

	// The summon top page's confirm popup and OK for a summon the web page offers; returns its first unit.
	static UnitMstModel Summon(SummonTopPageController top, int id, string type)
	{
		top.ExecuteSummonStart(SummonData(id, 1, type));
		Assert.True(TestGame.Run(() => top.Popup.activeSelf));
		top.OnPopupOKButtonClicked();
		Assert.True(TestGame.Run(() => TestGame.Model<SummonResultModel>() != null && Idle()));
		return TestGame.Model<SummonResultModel>().summonResultUnitList[0];
	}

	[Fact]
	public void SummonTopPageSummonSpendsStonesOrMedalsAndTheNewUnitShowsInTheUnitList()
	{
		TestGame.Switch("summon_top_page", new SummonTopPagePretask());
		SummonFieldSummaryModel[] fields = TestGame.Model<SummonFieldSummaryModel[]>();
		Assert.NotEmpty(fields);

		// The field selector rings the active fields and puts the event field in front.
		SummonFieldSelectorController selector = TestGame.Prefab<SummonFieldSelectorController>(s => {
			Hide(s);
			s.FieldIconBase.AddComponent<FieldIconBaseController>();
			s.FieldIconBase.transform.parent = s.UiCircle.transform;
		});
		Assert.Equal(fields.Length + 1, selector.UiCircle.transform.childCount);
		Assert.True(selector.FirstItem.GetComponent<FieldIconBaseController>().IsEvent);

		UserDataModel before = TestGame.ReadUser();
		SummonTopPageController top = SummonTop();
		UnitMstModel got = Summon(top, 1, "rare");
		Assert.Equal(before.coin - 5, TestGame.ReadUser().coin);

		// The medal summon (id 3) is paid in medals.
		UnitMstModel medal = Summon(top, 3, "medal");
		Assert.Equal(SummonTopPageController.SummonType.Medal, TestGame.Model<SummonSelectedModel>().type);
		Assert.Equal(before.medal - 5, TestGame.ReadUser().medal);
		Assert.Equal(before.coin - 5, TestGame.ReadUser().coin);
		TestGame.Switch("unit_list_page", new UnitListPretask());
		Assert.Contains(TestGame.Model<UnitListModel>().unitList, u => u.unitDataId == got.sellInfo.unitDataId && u.unitMstId == got.unitMstId);
		Assert.Contains(TestGame.Model<UnitListModel>().unitList, u => u.unitDataId == medal.sellInfo.unitDataId);

		// Back on the summon page (its pretask drops the result), shown (its tabs, its result grid in its panel, its camera, its field
		// selector, its tab marker): its first tab's web view loads and the page takes taps.
		TestGame.Switch("summon_top_page", new SummonTopPagePretask());
		foreach (GameObject tab in new[] { top.Button1, top.Button2, top.Button3, top.Button4 }) tab.AddComponent<UIToggle>();
		top.UIGrid.transform.parent = TestGame.Child(top.gameObject, "Result/Panel").transform;
		top.NGUICamera.gameObject.AddComponent<Camera>();
		top.FieldSelectorController = selector;
		top.ButtonMark.SetActive(true);
		top.gameObject.SetActive(true);
		Func<bool> shown = () => top.NetUICon.IsNetUIActive(NetUIController.NetUIType.Webview_Type) && top.NGUICamera.eventReceiverMask == 1 << Config.LAYER_DEFAULT;
		Assert.True(TestGame.Run(shown, 1));

		// A present tapped in the result list opens its popup over the hidden web view; its close button, then the normal summon tab: once
		// the tab's marker has moved, the web view is back and the page takes taps again.
		UnitBaseController tile = TestGame.Card();
		tile.UnitMstModel = medal;
		top.OnPresentUnitButtonClicked(tile.gameObject);
		Assert.True(top.UnitPresentPopup.activeSelf);
		Assert.False(shown());
		top.OnUnitPresentPopupCancelButtonClicked();
		top.OnButton3Clicked();
		TestGame.Run(shown, 1);
		Assert.Equal(1 << Config.LAYER_DEFAULT, (int)top.NGUICamera.eventReceiverMask);
		Assert.True(top.NetUICon.IsNetUIActive(NetUIController.NetUIType.Webview_Type));
		UnityEngine.Object.Destroy(top.gameObject);
	}

	[Fact]
	public void SummonEffectOfANormalSummonSpendsPointsAndOpensTheUnitDetail()
	{
		TestGame.Start();
		int points = TestGame.ReadUser().gachaPoint;
		SummonSelectedModel selected = ScriptableObject.CreateInstance<SummonSelectedModel>();
		selected.type = SummonTopPageController.SummonType.Normal;
		Singleton<DataBase>.Instance.SetModel<SummonSelectedModel>(selected);
		Singleton<DataBase>.Instance.SetModel<SummonResultModel>(null);
		Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();
		TestGame.Switch("summon_effect_page", new SummonEffectPagePretask(2, 1));
		UnitMstModel got = TestGame.Model<SummonResultModel>().summonResultUnitList[0];
		Assert.Equal(points - 10, TestGame.ReadUser().gachaPoint);

		// The effect lays out its point items; its skip button ends it on the new unit's detail.
		SummonEffectController effect = TestGame.Prefab<SummonEffectController>(e => {
			Hide(e);
			e.PointPositionList = new List<Vector3> { Vector3.zero };
			e.JewelPositionList = new List<Vector3> { Vector3.zero };
		});
		Assert.Equal(1, effect.PointRootAnimation.transform.childCount);

		// The reveal its animation calls puts the unit's model in the animation's unit box, its stars and rarity claw shown.
		new GameObject("smn_unit_point").transform.parent = effect.ReraSterUnitAnimationBase.transform;
		new GameObject("UnitBox").transform.parent = effect.ReraSterUnitAnimationBase.transform.GetChild(0);
		foreach (string claw in new[] { "resoult_R", "resoult_SR", "resoult_UR", "resoult_LR", "resoult_GR" }) new GameObject(claw).transform.parent = effect.ResoultRoot.transform;
		effect.RareStarBase.AddComponent<SummonStarSprite>();
		effect.RareStarBase.SetActive(true);
		effect.StarGroup.SetActive(true);
		effect.ShowReraSterUnitAnimation();
		Assert.Equal(got.assetName + "(Clone)", effect.SummonEffectObject.transform.Find("UnitAnimation/smn_unit_point/UnitBox").GetChild(0).name);
		Assert.Equal(got.rarity, effect.StarGroup.transform.childCount);
		effect.OnButtonClicked();
		Assert.True(TestGame.Run(() => Idle() && TestGame.Model<UnitDetailPageParamModel>() != null));
		Assert.Same(got, TestGame.Model<UnitSelectedModel>().unitMstModel);
	}

	[Fact]
	public void MedalTradeGivesTheChosenItemThatManyTimesAndARefusedSummonOrTradeChangesNothing()
	{
		TestGame.Start();
		UserDataModel before = TestGame.ReadUser();
		Singleton<DataBase>.Instance.SetModel<SummonResultModel>(null);
		Singleton<DataBase>.Instance.DeleteModel<OnErrorModel>();
		TestGame.Switch("summon_effect_page", new SummonEffectPagePretask(1, before.coin / 5 + 1));
		OnErrorModel error = TestGame.Model<OnErrorModel>();
		Assert.True(error.willShowMessage);
		Assert.False(error.header.IsSuccess());
		Assert.Null(TestGame.Model<SummonResultModel>());

		// The effect page sees the error and goes back to the summon top page.
		Singleton<DataBase>.Instance.DeleteModel<AreaSummonInfoModel>();
		TestGame.Prefab<SummonEffectController>(Hide);
		Assert.True(TestGame.Run(() => Idle() && TestGame.Model<AreaSummonInfoModel>() != null));
		error.willShowMessage = false;	// as the summon top page does once it has shown it

		SummonTopPageController top = SummonTop();
		top.ExecuteMedalTradeStart(JSONObject.Parse("{\"medal_shop_mst_id\":1,\"medal_shop_trade_num\":" + (before.medal / 10 + 1) + ",\"use_medal_num\":10,\"tab\":\"card\",\"medal_shop_mst_name\":\"VW5pdA==\"}"));
		Assert.True(TestGame.Run(() => top.Popup.activeSelf));
		top.OnPopupOKButtonClicked();
		Assert.True(TestGame.Run(() => top.PopupReturnButton.activeSelf));
		Assert.Equal("not enough medals", top.PopupContent.text);

		UserDataModel after = TestGame.ReadUser();
		Assert.Equal(before.coin, after.coin);
		Assert.Equal(before.medal, after.medal);

		// Two of entry 1 (unit 401 for 10 medals each), confirmed, as the unit list is held.
		TestGame.Switch("unit_list_page", new UnitListPretask());
		Func<int> owned = () => TestGame.Units().Count(u => u.unitMstId == 401);
		int units = owned();
		Singleton<DataBase>.Instance.DeleteModel<MedalShopTradeResultModel>();
		top.OnPopupCancelButtonClicked();
		top.ExecuteMedalTradeStart(JSONObject.Parse("{\"medal_shop_mst_id\":1,\"medal_shop_trade_num\":2,\"use_medal_num\":20,\"tab\":\"card\",\"medal_shop_mst_name\":\"VW5pdA==\"}"));
		Assert.True(TestGame.Run(() => top.Popup.activeSelf));
		top.OnPopupOKButtonClicked();
		Assert.True(TestGame.Run(() => top.PopupReturnButton.activeSelf && TestGame.Model<MedalShopTradeResultModel>() != null));
		Assert.Equal(401, TestGame.Model<MedalShopTradeResultModel>().addUnitDetail.unitMstId);
		Assert.True(TestGame.Model<UnitListModel>().needGetApi);
		Assert.Equal(before.medal - 20, TestGame.ReadUser().medal);
		Assert.Equal(units + 2, owned());

		// One more right after home, which drops the unit list: its result shows, with the medals left in the header.
		TestGame.Switch("home_page", new HomePagePretask(true));
		Assert.Null(TestGame.Model<UnitListModel>());
		top.OnPopupCancelButtonClicked();
		top.ExecuteMedalTradeStart(JSONObject.Parse("{\"medal_shop_mst_id\":1,\"medal_shop_trade_num\":1,\"use_medal_num\":10,\"tab\":\"card\",\"medal_shop_mst_name\":\"VW5pdA==\"}"));
		Assert.True(TestGame.Run(() => top.Popup.activeSelf));
		top.OnPopupOKButtonClicked();
		Assert.True(TestGame.Run(() => top.PopupReturnButton.activeSelf && Idle()));
		Assert.Equal("Traded.", top.PopupContent.text);
		Assert.Equal("[ffd11b]" + (before.medal - 30) + "[-]枚", top.MedalLabel.text);
	}

	[Fact]
	public void MedalShopApResetGivesBackTheSpentAbilityPointsAndOpensThePentagram()
	{
		TestGame.Start();
		SummonTopPageController top = SummonTop();
		Func<UserAbilityDetailModel> first = () => TestGame.Model<PentagramTopModel>().userAbilityDetailList[0];
		Singleton<DataBase>.Instance.DeleteModel<PentagramTopModel>();
		top.ResetAP();
		Assert.True(TestGame.Run(() => Idle() && TestGame.Model<PentagramTopModel>() != null && TestGame.Model<UserDataModel>() != null));
		int ap = TestGame.Model<UserDataModel>().ap;
		UserAbilityDetailModel open = first();
		Assert.Equal(1, open.status);

		// Taken on the pentagram page: its node, then its popup's Yes.
		PentagramPageController page = TestGame.PentagramPage();
		page.OnAbilityClicked(TestGame.PentagramNode(page, open.abilityMstId).gameObject);
		page.OnPopupYesButtonClicked();
		Assert.True(TestGame.Run(() => Idle() && first().status == 2 && TestGame.Model<UserDataModel>()?.ap == ap - open.abilityCostAp));
		Assert.Equal(ap - open.abilityCostAp, TestGame.ReadUser().ap);
		UnityEngine.Object.Destroy(page.gameObject);

		// Each reset costs 5 medals.
		int medals = TestGame.ReadUser().medal;
		Singleton<DataBase>.Instance.DeleteModel<PentagramTopModel>();
		top.ResetAP();
		Assert.True(TestGame.Run(() => Idle() && TestGame.Model<PentagramTopModel>() != null && TestGame.Model<UserDataModel>() != null));
		Assert.Equal(ap, TestGame.Model<UserDataModel>().ap);
		Assert.Equal(1, first().status);
		Assert.Equal(medals - 5, TestGame.ReadUser().medal);
	}

	// The shop page as its prefab held it, with its product rows built by Init.
	static ShopPageController ShopPage()
	{
		TestGame.Switch("shop_top_page", new ShopTopPagePretask());
		ShopPageController page = TestGame.Prefab<ShopPageController>(Hide, wake: false);
		page.ShopViewGrid = new GameObject("ShopViewGrid").AddComponent<UIGrid>().gameObject;
		page.ShopViewBase.transform.parent = page.ShopViewGrid.transform;
		page.ShopBasePrefab = TestGame.Prefab<ShopBaseController>(Hide, wake: false).gameObject;
		page.UnitYesButton.AddComponent<BoxCollider>();
		page.UnitNoButton.AddComponent<BoxCollider>();
		foreach (GameObject label in new[] { page.EneryAfterLabel, page.UnitBeforeLabel, page.UnitAfterLabel }) label.AddComponent<UILabel>();
		page.Init();
		return page;
	}

	[Fact]
	public void ShopStaminaRecoveryAndUnitBoxExpansionSpendStones()
	{
		ShopPageController page = ShopPage();
		Assert.NotEmpty(TestGame.Model<ShopTopModel>().productList);
		UserDataModel before = TestGame.ReadUser();

		page.OnBuyEneryButtonClicked();
		page.OnEneryYesButtonClicked();
		Assert.True(TestGame.Run(() => page.EneryCloseButton.activeSelf && Idle()));
		page.OnEneryCloseButtonClicked();
		page.OnBuyUnitButtonClicked();
		page.OnUnitYesButtonClicked();
		Assert.True(TestGame.Run(() => page.UnitCloseButton.activeSelf && Idle()));

		UserDataModel after = TestGame.ReadUser();
		Assert.Equal(before.coin - 2, after.coin);
		Assert.Equal(after.staminaMax, after.stamina);
		Assert.Equal(before.maxUnit + " ≫ [0b7a02]" + after.maxUnit + "[-]", page.UnitBeforeLabel.GetComponent<UILabel>().text);
		Assert.Equal(after.stamina, TestGame.Model<UserDataModel>().stamina);
	}

	[Fact]
	public void ShopPurchaseAnsweredUnpaidGrantsNothing()
	{
		ShopPageController page = ShopPage();
		int stones = TestGame.ReadUser().coin;
		ShopTopModel shop = TestGame.Model<ShopTopModel>();

		ShopBaseController row = page.Grid.transform.GetChild(0).GetComponent<ShopBaseController>();
		row.OnPurchaseButClicked();
		Assert.True(page.BuyItemWindow.Window.activeSelf);
		page.OnBuyButtonClicked(null);
		Assert.True(TestGame.Run(() => TestGame.Model<ShopTopModel>() != shop && Idle()));

		Assert.Equal(stones, TestGame.Model<ShopTopModel>().summonStoneNum);
		Assert.Equal(stones, TestGame.ReadUser().coin);
	}
}
