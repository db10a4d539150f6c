using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class SocialTests
{
	static R Get<R>(string path) where R : BaseMsgPackDataRes
	{
		R res = TestGame.Call<R>(done => MsgPackDataAPI.CreateConnection(path, done));
		Assert.True(res.header.IsSuccess(), path + ": " + res.header.errorMessage);
		return res;
	}

	// A player neither a friend nor applied to or from.
	static int Stranger(FriendListModel list)
	{
		int[] known = list.friendList.Concat(list.applyFriendList).Concat(list.applyingFriendList).Select(f => f.userData.uid).ToArray();
		return Enumerable.Range(2, 5).First(u => !known.Contains(u));
	}

	[Fact]
	public void PentagramTopLandsAndTakingAnAbilitySpendsApAndOpensTheOneAfterIt()
	{
		TestGame.Switch("pentagram_page", new PentagramPagePretask());
		UserAbilityDetailModel open = TestGame.Model<PentagramTopModel>().userAbilityDetailList.First(a => a.status == 1);
		int ap = ReadUser().ap;

		// The page draws the chart from the models landed: nodes and lines under the five area roots.
		PentagramPageController page = PentagramPage();
		Func<int, PentagramBaseController> nodeOf = id => PentagramNode(page, id);
		Assert.Equal(open.abilityImg + "_on", nodeOf(open.abilityMstId).Img.spriteName);

		// Tapping the node and its popup's Yes sends its data id; the page then reads the user and the top again.
		page.OnAbilityClicked(nodeOf(open.abilityMstId).gameObject);
		Assert.True(page.PopupYesButton.activeSelf);
		page.OnPopupYesButtonClicked();
		Assert.True(TestGame.Run(() => TestGame.Model<UserDataModel>().ap == ap - open.abilityCostAp && TestGame.Model<PentagramTopModel>().userAbilityDetailList.Single(a => a.abilityMstId == open.abilityMstId).status == 2));
		Assert.Equal(2, nodeOf(open.abilityMstId).model.status);
		Assert.Equal(" AP:" + (ap - open.abilityCostAp), page.UserAP.text);
		// Those derived from it open where the page draws them in an open ring (lit).
		Assert.All(TestGame.Model<PentagramTopModel>().userAbilityDetailList.Where(a => a.abilityConditionList.Any(k => k.conditionType == 6 && k.conditionValue == open.abilityMstId) && !Dark(nodeOf(a.abilityMstId))), a => Assert.Equal(1, a.status));

		// Taken once, it is refused: the popup shows the server's message.
		page.OnAbilityClicked(nodeOf(open.abilityMstId).gameObject);
		Assert.False(page.PopupYesButton.activeSelf);
		page.OnPopupYesButtonClicked();
		Assert.True(TestGame.Run(() => page.ErrorMsg.text.Length > 0));
		Assert.Equal(ap - open.abilityCostAp, ReadUser().ap);
	}

	// A node the pentagram page draws dark: outside the rings open.
	static bool Dark(PentagramBaseController node) => node.Img.color == new Color(0.2f, 0.2f, 0.2f);

	[Fact]
	public void PentagramDrawsTheOpenRingLitAndTakingItsLimitAbilityOpensTheNextRing()
	{
		TestGame.Switch("pentagram_page", new PentagramPagePretask());
		PentagramPageController page = PentagramPage();
		Func<int, UserAbilityDetailModel> served = id => TestGame.Model<PentagramTopModel>().userAbilityDetailList.Single(a => a.abilityMstId == id);
		Func<int, bool> ringLit = ring => page.Parts[0].transform.FindChild("Sprite_bg_on" + ring).gameObject.activeSelf;

		// Area 1's ring 1 (abilities 1-40) is open, lit with its nodes; its limit ring 2 (41-125) is closed, dark with its nodes.
		Assert.True(ringLit(1));
		Assert.False(ringLit(2));
		Assert.False(Dark(PentagramNode(page, 1)));
		Assert.False(Dark(PentagramNode(page, 8)));
		Assert.True(Dark(PentagramNode(page, 41)));
		Assert.Equal(0, served(41).status);

		// Taking the ring's limit ability (8, after the one it derives from) opens ring 2: it and its nodes are lit, the next one can be taken.
		foreach (int id in new[] { 1, 8 }.Where(id => served(id).status != 2)) {
			TestGame.Server.User.ap += served(id).abilityCostAp;	// lent for it
			page.OnAbilityClicked(PentagramNode(page, id).gameObject);
			page.OnPopupYesButtonClicked();
			Assert.True(TestGame.Run(() => served(id).status == 2));
			page.OnPopupOKButtonClicked();
		}
		Assert.True(ringLit(2));
		Assert.False(Dark(PentagramNode(page, 41)));
		Assert.Equal(1, PentagramNode(page, 41).model.status);
		UnityEngine.Object.Destroy(page.gameObject);
	}

	[Fact]
	public void ItemListLandsAndItsMateriaArmAUnitAndBreakItsLimit()
	{
		// From a unit's detail page: the item list to use a materia on the selected unit.
		UnitSelectedModel selected = ScriptableObject.CreateInstance<UnitSelectedModel>();
		selected.unitModel = Units().First(u => u.materia == 0 && u.limitBreakLevel == 0);
		Singleton<DataBase>.Instance.SetModel(selected);
		TestGame.Switch("item_list_page", new ItemListPagePretask(ItemListPageController.SETTINGS_RIZE_MATERIA, ItemListPageController.SEND_TYPE_USE_MATERIAL));
		Assert.NotNull(TestGame.Model<BoostItemInfoDataModel>());
		Assert.NotNull(TestGame.Model<UserEvolutionMaterialDataModel>());
		Assert.NotEmpty(TestGame.Model<MateriaMstListModel>().materiaMstList);
		MateriaData[] owned = TestGame.Model<UserMateriaDataModel>().userMateriaData;
		MateriaData rise = owned.First(m => m.type == ItemListPageController.TYPE_RIZE && m.num > 0), limit = owned.First(m => m.type == ItemListPageController.TYPE_LIMIT && m.num > 0);

		// The page lists the materia of each tab in its grid, a row per materia; a tapped row opens its confirm, OK arms it, and the selected unit becomes the server's.
		ItemListPageController page = ItemListPage();
		Func<GameObject, MateriaData, GameObject> row = (grid, m) => grid.GetComponentsInChildren<MaterialBaseController>().Single(b => b.materiaData != null && b.materiaData.materiaMstId == m.materiaMstId).gameObject;
		Action<GameObject> tap = button => { Assert.True(TestGame.Run(() => button.GetComponent<UICustomButtonMessage>() != null)); button.SendMessage("OnClick"); };
		tap(row(page.Material.RiseMaterial.UIGrid, rise));
		Assert.True(page.Material.RiseMaterial.Confirm2Popup.activeSelf);
		tap(page.Material.RiseMaterial.Confirm2PopupOkButton);
		Assert.True(TestGame.Run(() => page.Material.RiseMaterial.Confirm3Popup.activeSelf));
		Assert.Equal(rise.materiaMstId, TestGame.Model<UnitSelectedModel>().unitModel.materia);

		// A limit materia breaks the unit's limit one level.
		// A limit materia can be picked for the unit (not greyed out); it breaks the unit's limit one level.
		int level = selected.unitModel.limitBreakLevel;
		GameObject limitRow = row(page.Material.LimitMaterial.UIGrid, limit);
		Assert.False(limitRow.GetComponent<MaterialBaseController>().grayOut.activeSelf, limitRow.GetComponent<MaterialBaseController>().grayOutReason.text);
		tap(limitRow);
		Assert.True(page.Material.LimitMaterial.Confirm1Popup.activeSelf);
		tap(page.Material.LimitMaterial.Confirm1PopupOkButton);
		Assert.True(TestGame.Run(() => page.Material.LimitMaterial.Confirm3Popup.activeSelf));
		Assert.Equal(level + "/4->" + (level + 1) + "/4", page.Material.LimitMaterial.Confirm3LimitBreakLevel.text);
		Assert.Equal(level + 1, TestGame.Model<UnitSelectedModel>().unitModel.limitBreakLevel);
		UnityEngine.Object.Destroy(page.gameObject);

		TestGame.Switch("item_list_page", new ItemListPagePretask());
		Assert.Equal(rise.num - 1, TestGame.Model<UserMateriaDataModel>().userMateriaData.Single(m => m.materiaMstId == rise.materiaMstId).num);
		Assert.Equal(limit.num - 1, TestGame.Model<UserMateriaDataModel>().userMateriaData.Single(m => m.materiaMstId == limit.materiaMstId).num);

		// A material icon whose image is not loaded yet shows once the background download ends.
		ItemIconController icon = Prefab<ItemIconController>();
		icon.CategoryId = ItemIconUtility.CATEGORY_MATERIA;
		icon.CardImg = "materia_" + Guid.NewGuid().ToString("N");
		icon.Init();
		Assert.False(icon.ItemTexture.enabled);
		Assert.True(TestGame.Run(() => icon.ItemTexture.enabled && icon.ItemTexture.mainTexture != null));
	}

	[Fact]
	public void FriendSearchByConditionOrKeywordFindsPlayersAndApplyingShowsInTheApplyingList()
	{
		TestGame.Switch("friend_list_page", new FriendListPagePretask());
		int uid = Stranger(TestGame.Model<FriendListModel>());

		// The search popup, its config fetched when not held yet: its category wheel (a pool of three slots) and value wheel, each centred in its scrolled panel.
		Singleton<DataBase>.Instance.DeleteModel<FriendSearchConfigModel>();
		TestGame.Switch("friend_search_popup_page", new FriendSearchPagePretask());
		Assert.NotNull(TestGame.Model<FriendSearchConfigModel>());
		FriendSearchPopupPageController popup = Prefab<FriendSearchPopupPageController>(p => {
			foreach (UIGrid grid in new[] { p.UIGridCategory, p.UIGridValue }) {
				grid.gameObject.AddComponent<CustomUICenterOnChild>();
				GameObject panel = new GameObject("panel", typeof(UIPanel), typeof(UIDraggablePanel));
				panel.transform.parent = p.transform;
				grid.transform.parent = panel.transform;
			}
			for (int i = 0; i < 3; i++) {
				GameObject slot = new GameObject("Category" + i);
				slot.transform.parent = p.UIGridCategory.transform;
				new GameObject("label", typeof(UILabel)).transform.parent = slot.transform;
			}
			new GameObject("label", typeof(UILabel)).transform.parent = p.ValueBase.transform;
			p.ValueBase.SetActive(false);
		});
		Func<string[]> values = () => popup.UIGridValue.GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray();
		Assert.True(TestGame.Run(() => popup.CurrentCategoryLabel == "Leader attribute" && values().Length == 5 && popup.CurrentValueLabel == values()[0]));
		// The condition search: the rank wheel turned to its second value, searched by the result button.
		popup.UIGridCategory.GetComponent<CustomUICenterOnChild>().Recenter(1);
		Assert.True(TestGame.Run(() => popup.CurrentCategoryLabel == "Rank" && values().Length == 3));
		popup.UIGridValue.GetComponent<CustomUICenterOnChild>().Recenter(1);
		Assert.True(TestGame.Run(() => popup.CurrentValueLabel == "Rank 10-19"));
		Singleton<DataBase>.Instance.DeleteModel<FriendDataModel[]>();
		popup.ConditionSearchResultButton.SendMessage("OnClick");
		Assert.True(TestGame.Run(() => TestGame.Model<FriendDataModel[]>() != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		Assert.NotEmpty(TestGame.Model<FriendDataModel[]>());
		Assert.All(TestGame.Model<FriendDataModel[]>(), f => Assert.InRange(f.userData.level, 10, 19));

		// Opened again: the keyword typed in it, searched as its result button does.
		popup.gameObject.SetActive(false);
		popup.gameObject.SetActive(true);
		popup.KeywordLabel.text = "Player" + uid;
		Singleton<DataBase>.Instance.DeleteModel<FriendDataModel[]>();
		popup.OnKeywordSearchResultButtonClicked();
		Assert.True(TestGame.Run(() => TestGame.Model<FriendDataModel[]>() != null && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		FriendDataModel found = Assert.Single(TestGame.Model<FriendDataModel[]>());
		Assert.Equal(uid, found.userData.uid);

		// The result page's request button on the found row, then its confirm.
		FriendSearchResultPageController page = Prefab<FriendSearchResultPageController>(p => {
			p.InfoPopup.SetActive(false);
			p.FriendInfoBase = null;
		});
		GameObject row = new GameObject("row");
		row.SetActive(false);
		row.AddComponent<FriendSearchResultBaseController>().FriendData = found;
		page.OnRequestButtonClicked(row);
		page.OnOKButtonClicked();
		Assert.True(TestGame.Run(() => !page.isWorking));
		Assert.Contains(TestGame.Model<FriendListModel>().applyingFriendList, f => f.userData.uid == uid);
		Assert.Empty(TestGame.Model<FriendDataModel[]>());
		// Applying again is refused: the confirm window shows the server's message.
		page.OnRequestButtonClicked(row);
		page.OnOKButtonClicked();
		Assert.True(TestGame.Run(() => !page.isWorking && page.InfoPopup.activeSelf));
		Assert.NotEmpty(page.InfoHint.text);

		TestGame.Switch("friend_list_page", new FriendListPagePretask());
		Assert.Contains(TestGame.Model<FriendListModel>().applyingFriendList, f => f.userData.uid == uid);
	}

	[Fact]
	public void FriendNoticeAcceptsAnApplicationByApplyingBackAndTheListPageRemovesTheFriend()
	{
		TestGame.Switch("friend_list_page", new FriendListPagePretask());
		int uid = Stranger(TestGame.Model<FriendListModel>());
		TestGame.Server.ApplyFrom(uid);
		TestGame.Switch("friend_list_page", new FriendListPagePretask());
		int count = TestGame.Model<FriendListModel>().friendApplyCount;
		// The notice page shows the applications the friend list page stored; accepting one is applying back: the request button on its row, then OK.
		TestGame.Switch("friend_notice_page", new FriendNoticePagePretask());
		FriendDataModel applicant = TestGame.Model<FriendListModel>().applyFriendList.Single(f => f.userData.uid == uid);
		FriendSearchResultPageController notice = Prefab<FriendSearchResultPageController>(p => {
			p.InfoPopup.SetActive(false);
			p.FriendInfoBase = null;
		});
		GameObject row = new GameObject("row");
		row.SetActive(false);
		row.AddComponent<FriendSearchResultBaseController>().FriendData = applicant;
		notice.OnRequestButtonClicked(row);
		notice.OnOKButtonClicked();
		Assert.True(TestGame.Run(() => !notice.isWorking));
		Assert.False(notice.InfoPopup.activeSelf);
		Assert.Equal(count - 1, TestGame.Model<FriendListModel>().friendApplyCount);
		Assert.DoesNotContain(TestGame.Model<FriendListModel>().applyingFriendList, f => f.userData.uid == uid);
		UnityEngine.Object.Destroy(notice.gameObject);
		UnityEngine.Object.Destroy(row);

		// The list page shows a row for each friend, the new one among them.
		TestGame.Switch("friend_list_page", new FriendListPagePretask());
		Assert.DoesNotContain(TestGame.Model<FriendListModel>().applyFriendList, f => f.userData.uid == uid);
		FriendListPageController page = Prefab<FriendListPageController>(p => {
			p.Grid.gameObject.AddComponent<UIWrapContent>();
			p.UIGrid = p.Grid.gameObject;
			p.Grid.transform.parent = new GameObject("panel", typeof(UIDraggablePanel)).transform;
			p.scrollPanel.clipRange = new Vector4(0, 0, 600, 1000);
			p.LabelFriendNoticeBubble.transform.parent = new GameObject("bubble").transform;
			Fill(p.FriendInfoBase.AddComponent<FriendListBaseController>());
		});
		Func<FriendListBaseController> rowOf = () => page.Grid.GetComponentsInChildren<FriendListBaseController>().FirstOrDefault(r => r.gameObject != page.FriendInfoBase && r.FriendData != null && r.FriendData.userData.uid == uid);
		Assert.NotNull(rowOf());
		Assert.Equal(TestGame.Model<FriendListModel>().friendList.Length + "/" + TestGame.Model<UserDataModel>().maxFriend, page.FriendNumLabel.text);

		// Its cancel button and the confirm's OK remove the friend; the page rebuilds from the answer.
		rowOf().SendMessage("OnFriendCancelButtonClicked");
		Assert.True(page.ConfirmWindow.activeSelf);
		page.OnOKButtonClicked();
		Assert.True(TestGame.Run(() => TestGame.Model<FriendListModel>().friendList.All(f => f.userData.uid != uid) && rowOf() == null));
		TestGame.Switch("friend_list_page", new FriendListPagePretask());
		Assert.DoesNotContain(TestGame.Model<FriendListModel>().friendList, f => f.userData.uid == uid);

		// Removing a friend already removed elsewhere is refused: the page says why and its rows take taps again (the friend made again after).
		FriendListBaseController other = page.Grid.GetComponentsInChildren<FriendListBaseController>().First(r => r.gameObject != page.FriendInfoBase);
		int gone = other.FriendData.userData.uid;
		Get<FriendListRes>("/friend/remove_friend?friend_uid=" + gone);
		other.SendMessage("OnFriendCancelButtonClicked");
		page.OnOKButtonClicked();
		Assert.True(TestGame.Run(() => page.InfoHint.text == "not a friend"));
		Assert.All(page.Grid.GetComponentsInChildren<Collider>(), c => Assert.True(c.enabled));
		TestGame.Server.ApplyFrom(gone);
		Get<FriendListRes>("/friend/apply_friend?friend_uid=" + gone);
	}

	[Fact]
	public void MissionRewardReceivedGoesToThePresentBoxAndTheMissionIsDone()
	{
		TestGame.Switch("mission_top_page", new MissionTopPagePretask());
		MissionDataModel cleared = TestGame.Model<MissionListModel>().normalMission[0].missionDataList.First(m => m.condition.status == (int)MissionCondition.CLEAR);
		int[] before = PresentBox().presentList.Select(p => p.presentDataId).ToArray();

		// The page lists each mission not yet received, with a reward icon; the cleared one's get button receives it.
		Func<MissionTopPageController> open = () => Prefab<MissionTopPageController>(p => {
			foreach (GameObject button in new[] { p.LeftButton.NormalButton, p.LeftButton.EventButton }) button.AddComponent<UISprite>();
			foreach (GameObject grid in new[] { p.MissionListNormal.Grid, p.MissionListEvent.Grid }) {
				grid.AddComponent<UIGrid>();
				grid.transform.parent = new GameObject("scroll", typeof(SpringPanel)).transform;
			}
			foreach (GameObject row in new[] { p.MissionListNormal.MissionBase, p.MissionListEvent.MissionBase }) Fill(Fill(row.AddComponent<MissionBaseController>()).ItemBasePrefab.AddComponent<ItemIconController>());
			Fill(p.CompleteReward.itemIcon.AddComponent<ItemIconController>());
		});
		MissionTopPageController page = open();
		Func<MissionBaseController> rowOf = () => page.MissionListNormal.Grid.GetComponentsInChildren<MissionBaseController>().SingleOrDefault(m => m.Model.missionMst.missionId == cleared.missionMst.missionId);
		MissionBaseController mission = rowOf();
		FooterMenuRuntimeModel.Get().FooterLayer = Config.LAYER_NONE;
		mission.OnGetButtonClicked();
		// The answer handled to its end puts the footer behind the popup.
		Assert.True(TestGame.Run(() => FooterMenuRuntimeModel.Get().FooterLayer == Config.LAYER_DEFAULT));
		Assert.Contains(cleared.rewardList[0].itemName + "×" + cleared.rewardList[0].num, page.PopupWindow.ExplainLabel.text);
		Assert.True(page.PopupWindow.OkButton.activeSelf);

		// The reward waits in the present box, and the mission is done.
		PresentDataModel[] added = PresentBox().presentList.Where(p => !before.Contains(p.presentDataId)).OrderBy(p => p.presentDataId).Take(cleared.rewardList.Length).ToArray();
		Assert.Equal(cleared.rewardList.Select(r => r.rewardType + ":" + r.num), added.Select(p => p.categoryId + ":" + p.num));
		TestGame.Switch("mission_top_page", new MissionTopPagePretask());
		Assert.Equal((int)MissionCondition.COMPLETE, TestGame.Model<MissionListModel>().normalMission[0].missionDataList.Single(m => m.missionMst.missionId == cleared.missionMst.missionId).condition.status);
		// Shown again, the page offers it no more.
		UnityEngine.Object.Destroy(page.gameObject);
		page = open();
		Assert.NotEmpty(page.MissionListNormal.Grid.GetComponentsInChildren<MissionBaseController>());
		Assert.Null(rowOf());

		// On the normal tab, receive all takes what else is cleared; with nothing cleared it is refused: the error dialog shows over the
		// page, which takes taps again once the dialog is closed.
		UICamera input = page.NGUICamera.GetComponent<UICamera>();
		TestGame.Click(page.LeftButton.NormalButton);
		if (TestGame.Model<MissionListModel>().normalMission[0].missionDataList.Any(m => m.condition.status == (int)MissionCondition.CLEAR)) {
			TestGame.Click(page.AllReceiveButton);
			Assert.True(TestGame.Run(() => page.PopupWindow.OkButton.activeSelf && page.PopupWindow.Contents.activeSelf));
			TestGame.Click(page.PopupWindow.OkButton);
			Assert.True(TestGame.Run(() => input.eventReceiverMask == 1 << Config.LAYER_DEFAULT && !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
			TestGame.Run(() => false, 1);	// the button takes its next tap once its wait time is over
		}
		GameObject dialog = Singleton<PageSwitchManager>.Instance.ErrorUI;
		dialog.GetComponent<NetUIErrorController>().ResetReturn();	// what the pages destroyed before left for the dialog's closing
		TestGame.Click(page.AllReceiveButton);
		Assert.True(TestGame.Run(() => dialog.activeSelf));
		Assert.Equal(NetUIErrorController.ERROR_API_STATUS, dialog.GetComponent<NetUIErrorController>().ErrorNo);
		Assert.Equal(1 << Config.LAYER_2DPOPUP, (int)input.eventReceiverMask);
		dialog.GetComponent<NetUIErrorController>().OnCenterReturnButtonClicked();
		Assert.False(dialog.activeSelf);
		Assert.Equal(1 << Config.LAYER_DEFAULT, (int)input.eventReceiverMask);
		Assert.True(TestGame.Run(() => !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		UnityEngine.Object.Destroy(page.gameObject);
	}

	[Fact]
	public void MissionHistoryDetailReceivesAnEventRewardByItsGetButtonAndTheRestByReceiveAll()
	{
		TestGame.Switch("mission_history_page", new MissionHistoryPagePretask());
		MissionInfoModel ev = TestGame.Model<MissionListModel>().eventMission.First();

		// The history page's event row hands its event to the detail page.
		GameObject row = new GameObject("event");
		row.SetActive(false);
		MissionEventBaseController eventBase = row.AddComponent<MissionEventBaseController>();
		eventBase.TitleLabel = row.AddComponent<UILabel>();
		eventBase.ReceiptLimitLabel = row.AddComponent<UILabel>();
		eventBase.EventNowIcon = eventBase.EventEndIcon = new GameObject("icon");
		eventBase.Init(ev);
		GameObject history = new GameObject("history");
		history.SetActive(false);
		history.AddComponent<MissionHistoryPageController>().onEventBaseButtonClicked(row);
		Assert.True(TestGame.Run(() => !Singleton<PageSwitchManager>.Instance.IsPageSwitching()));
		MissionInfoModel shown = TestGame.Model<MissionInfoModel>();
		Assert.Same(ev, shown);

		// The detail page lists the event's missions; the first cleared one's get button receives its reward.
		MissionDataModel[] cleared = shown.missionDataList.Where(m => m.condition.status == (int)MissionCondition.CLEAR).ToArray();
		int[] before = PresentBox().presentList.Select(p => p.presentDataId).ToArray();
		MissionHistoryDetailPageController page = Prefab<MissionHistoryDetailPageController>(p => {
			p.MissionListEventDetailHistory.Grid.AddComponent<UIGrid>();
			Fill(Fill(p.MissionListEventDetailHistory.MissionBase.AddComponent<MissionBaseController>()).ItemBasePrefab.AddComponent<ItemIconController>());
			Fill(p.CompleteReward.itemIcon.AddComponent<ItemIconController>());
		});
		Func<MissionDataModel, MissionBaseController> rowOf = m => page.MissionListEventDetailHistory.Grid.GetComponentsInChildren<MissionBaseController>().SingleOrDefault(r => r.Model.missionMst.missionId == m.missionMst.missionId);
		TestGame.Click(rowOf(cleared[0]).GetButton);
		Assert.True(TestGame.Run(() => page.PopupWindow.OkButton.activeSelf && rowOf(cleared[0]) == null));
		Assert.Contains(cleared[0].rewardList[0].itemName + "×" + cleared[0].rewardList[0].num, page.PopupWindow.ExplainLabel.text);
		Assert.Equal(cleared[0].rewardList.Length, PresentBox().presentList.Count(p => !before.Contains(p.presentDataId)));

		// OK, then receive-all takes the rest; the page lists them received.
		TestGame.Click(page.PopupWindow.OkButton);
		Assert.False(page.PopupWindow.Contents.activeSelf);
		TestGame.Click(page.AllReceiveButton);
		Assert.True(TestGame.Run(() => page.PopupWindow.Contents.activeSelf && rowOf(cleared[1]).Model.condition.status == (int)MissionCondition.COMPLETE));
		Assert.Equal("一括受け取り", page.PopupWindow.Title.text);
		Assert.Equal(cleared.Sum(m => m.rewardList.Length), PresentBox().presentList.Count(p => !before.Contains(p.presentDataId)));
		UnityEngine.Object.Destroy(page.gameObject);

		TestGame.Switch("mission_history_page", new MissionHistoryPagePretask());
		Assert.All(cleared, m => Assert.Equal((int)MissionCondition.COMPLETE, TestGame.Model<MissionListModel>().eventMission.Single(e => e.eventId == ev.eventId).missionDataList.Single(d => d.missionMst.missionId == m.missionMst.missionId).condition.status));
	}

	[Fact]
	public void PresentBoxReceivesOneThenAllLeavingARowPerPresentAndTheEmptyBoxSaysSo()
	{
		// Two gifts to receive, entered on the serial code page.
		string[] codes = { "GIFT" + Guid.NewGuid().ToString("N").ToUpper(), "GIFT" + Guid.NewGuid().ToString("N").ToUpper() };
		MenuSerialCodePageController serial = SerialCodePage();
		foreach (string code in codes) {
			serial.SerialCodeInput.text = code;
			serial.PopupWindow.SetActive(false);
			serial.OnSubmitSerialCodeButtonClicked();
			Assert.True(TestGame.Run(() => serial.PopupWindow.activeSelf));
			Assert.Equal("認証成功", serial.TitleLabel.text);
		}
		UnityEngine.Object.Destroy(serial.transform.parent.gameObject);
		TestGame.Switch("present_box_page", new PresentBoxPagePretask());
		PresentBoxTopModel box = TestGame.Model<PresentBoxTopModel>();
		PresentDataModel one = box.presentList.Single(p => p.message.EndsWith(codes[0]));

		// The page lists the first 20 presents, each row named by its id; as it pages on, the rows are the box's first presents, one each.
		PresentBoxPageController page = Prefab<PresentBoxPageController>(p => {
			p.NGUICamera.AddComponent<UICamera>();
			p.UIGrid.AddComponent<UIGrid>();
			PresentBaseController row = Fill(p.PresentBase.AddComponent<PresentBaseController>());
			Fill(row.ItemIconBase.AddComponent<ItemIconController>());
		});
		Func<int, Transform> rowOf = id => page.UIGrid.transform.FindChild("PBase_" + (100000000 - id));
		Func<PresentBoxTopModel, bool> rowEach = b => {
			int[] rows = page.UIGrid.transform.Cast<Transform>().Select(t => 100000000 - int.Parse(t.name.Substring(6))).ToArray();
			return b.presentList.Select(p => p.presentDataId).Take(Math.Max(rows.Length, Math.Min(20, b.presentList.Length))).SequenceEqual(rows);
		};
		Assert.True(TestGame.Run(() => page.UIGrid.transform.childCount == Math.Min(20, box.presentList.Length) && rowOf(one.presentDataId).GetComponent<PresentBaseController>().Description.text == one.message));
		Assert.True(rowEach(box));

		// Tapping a row receives it; the page reads the box again and shows the stones it gave.
		page.OnPresentClicked(rowOf(one.presentDataId).gameObject);
		Assert.True(TestGame.Run(() => TestGame.Model<PresentBoxTopModel>() != box && rowEach(TestGame.Model<PresentBoxTopModel>()), 5));
		Assert.Equal((box.presentList.Length - 1).ToString(), page.PresentNum.text);
		Assert.Null(rowOf(one.presentDataId));
		Assert.Equal(ItemIconUtility.GetItemName(one.categoryId) + Environment.NewLine + "を受け取りました。", page.ReceiveLabel.text);
		PresentBoxTopModel after = TestGame.Model<PresentBoxTopModel>();
		Assert.Equal(box.user.coin + one.num, after.user.coin);
		Assert.Contains(after.user.coin.ToString(), page.SummonStone.text);
		page.OnReceiveOKButtonClicked();

		// Receive all takes up to 20 at once, the first shown.
		PresentDataModel[] taken = after.presentList.Take(20).ToArray();
		page.OnAllReceiveButtonClicked();
		Assert.True(TestGame.Run(() => TestGame.Model<PresentBoxTopModel>() != after && rowEach(TestGame.Model<PresentBoxTopModel>()), 5));
		Assert.Equal("プレゼント" + taken.Length + "件を受け取りました。", page.ReceiveLabel.text.Split('\n')[0]);
		Assert.Equal(taken.Select(p => p.presentDataId), TestGame.Model<PresentReceiveListModel>().receivedPresentList.Select(p => p.presentDataId));
		PresentBoxTopModel rest = TestGame.Model<PresentBoxTopModel>();
		Assert.Equal(after.presentList.Length - taken.Length, rest.presentList.Length);
		Assert.Equal(after.user.coin + taken.Where(p => p.categoryId == ItemIconUtility.CATEGORY_PURCASE_MONEY).Sum(p => p.num), rest.user.coin);
		Assert.Equal(after.unitCount + taken.Where(p => p.IsUnit()).Sum(p => p.num), rest.unitCount);

		// Until the box is empty: then no row is left, the box says it holds nothing, and receive all sends nothing.
		for (int i = 0; i < 5 && TestGame.Model<PresentBoxTopModel>().presentList.Length > 0; i++) {
			page.OnReceiveOKButtonClicked();
			rest = TestGame.Model<PresentBoxTopModel>();
			page.OnAllReceiveButtonClicked();
			Assert.True(TestGame.Run(() => TestGame.Model<PresentBoxTopModel>() != rest && rowEach(TestGame.Model<PresentBoxTopModel>()), 5));
		}
		Assert.Empty(TestGame.Model<PresentBoxTopModel>().presentList);
		Assert.Equal(0, page.UIGrid.transform.childCount);
		Assert.True(page.NoPresent.enabled);
		page.OnReceiveOKButtonClicked();
		page.OnAllReceiveButtonClicked();
		Assert.Equal("プレゼントはありません。", page.ReceiveLabel.text);
	}
}
