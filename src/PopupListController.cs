/*
 * Fills a UIPopupList with ranking reward distance ranges and maps each label back to its
 * EventQuestRankingRewardListModel. InitPopupList clears the items, builds one label per reward
 * entry, remembers the first label and hooks OnChangePopupList. Half a second later a coroutine
 * sets canShow and runs the change handler once. GetSelectedModel resolves the current label
 * through the dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof(UIPopupList))]
public class PopupListController : MonoBehaviour {

	private UIPopupList mList;

	private Dictionary<string, EventQuestRankingRewardListModel> popupListDataMap = new Dictionary<string, EventQuestRankingRewardListModel>();

	private EventQuestRankingPageController controller;

	private bool canShow;

	private bool initialize = true;

	private string firstLabel = string.Empty;

	/// <summary>
	/// ディクショナリに追加します
	/// </summary>
	public void AddToDictionnary(string label, EventQuestRankingRewardListModel value){
		// Dictionary.Add throws ArgumentException on a duplicate label. Two entries with the same
		// range, or two with both distances zero, therefore cannot both be added.
		popupListDataMap.Add(label, value);
	}

	/// <summary>
	/// <see cref="PopupListController"/>の初期化をします。
	/// </summary>
	public void InitPopupList(RealtimeRankingModel rankingData, EventQuestRankingPageController c) {
		bool first = true;
		this.controller = c;

		//ポップアップリスト取得
		mList = GetComponent<UIPopupList>();
		if(mList != null){
			//初期化
			mList.items.Clear();
			//データ取得できたら表示
			if(rankingData.rankingRewardList != null){
				//リストを作成
				foreach (var d in rankingData.rankingRewardList) {
					string label = GetLabel(d);
					//ディクショナリに格納
					AddToDictionnary(label, d);

					mList.items.Add (label);
					if (first) {
						this.firstLabel = label;
						first = false;
					}
				}
				// Clearing the value leaves no item selected; GetCurrentValue supplies firstLabel
				// on its first call.
				mList.value = string.Empty;
				EventDelegate.Add(mList.onChange
				                  , new EventDelegate.Callback(this.OnChangePopupList));
			}
		}
		StartCoroutine(InitPop(0.5f));
	}

	private IEnumerator InitPop(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		this.canShow = true;
		OnChangePopupList();
	}

	public string GetLabel(EventQuestRankingRewardListModel rrlm) {
		string label;
		// Zero means an open end. 100 and 500 give "100m ~ 500m", 100 and 0 give "100m ~", 0 and
		// 500 give "~ 500m", and both zero give an empty label.
		if (rrlm.lowerDistance != 0 && rrlm.upperDistance != 0) {
			label = rrlm.lowerDistance + "m ~ " + rrlm.upperDistance + "m";
		} else if (rrlm.lowerDistance != 0) {
			label = rrlm.lowerDistance + "m ~";
		} else if (rrlm.upperDistance != 0) {
			label = "~ " + rrlm.upperDistance + "m";
		} else {
			label = string.Empty;
		}
		return label;
	}

	public string GetCurrentValue() {
		// The first call returns firstLabel and clears initialize. Later calls return
		// UIPopupList.current's value when it is set, and firstLabel otherwise.
		if (UIPopupList.current == null || this.initialize) {
			this.initialize = false;
			return this.firstLabel;
		} else {
			return UIPopupList.current.value;
		}

	}

	public EventQuestRankingRewardListModel GetSelectedModel() {
		// A label missing from the map returns null instead of throwing.
		try {
			return popupListDataMap[GetCurrentValue()];
		} catch (System.Collections.Generic.KeyNotFoundException) {
			return null;
		}
	}

	/// <summary>
	/// 変更された時に呼び出されます。
	/// </summary>
	public void OnChangePopupList() {

		if (!canShow) return;
	}
}
