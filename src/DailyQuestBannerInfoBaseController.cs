/*
 * Fills a daily quest banner from a DayQuestDataModel with a title, a comment, a day-of-week icon,
 * an end time for the base class countdown, and one clear reward icon with a get mark. Weekday
 * quests count down to the end of today, while the Other type uses the model's own end date.
 * Tapping the banner stores the model in the DataBase singleton, marks the quest as the selected
 * daily battle and switches to the daily quest detail page.
 */
using UnityEngine;
using System;

public class DailyQuestBannerInfoBaseController : EventQuestTopPageBannerBaseController {
	

	public UISprite DayIcon;
    public GameObject RewardIconContainer;
    public GameObject ItemIconBase;
    public UISprite RewardIconTitle;


	/// <summary>
	/// Init picks one of these sprite names according to the quest's day type.
	/// </summary>
	public string MonIconName;
	public string TueIconName;
	public string WedIconName;
	public string ThuIconName;
	public string FriIconName;
	public string SatIconName;
	public string SunIconName;
	public string OtherIconName;

	/// <summary>
	/// Init sets this to today's closing time text, or to the model's end date for the Other type.
	/// </summary>
	public string _eventEndTime;


    #region Property
    public DayQuestDataModel model { get; set; }
    #endregion

    public void Awake() {
		RegistUIButton(gameObject, "OnDailyBannerInfoClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
    }



    public override void Init(){
        QuestTitle.text = model.dayQuestName;

		SubTitle.text = String.Empty;
        SubTitle.text = model.dayQuestComment;

		// Parsing a bare time gives today's date at 23:59:59, so weekday banners count down to the
		// last second of the day.
		endDate = DateTime.Parse("23:59:59");
		// An unmatched day type leaves DayIcon unchanged and keeps the end-of-today time.
		switch ((EventQuestTopPageController.DailyQuestType)model.dayQuestType) {
		case EventQuestTopPageController.DailyQuestType.Sun:
			DayIcon.spriteName = SunIconName;
			break;
		case EventQuestTopPageController.DailyQuestType.Mon:
			DayIcon.spriteName = MonIconName;
			break;
		case EventQuestTopPageController.DailyQuestType.Tue:
			DayIcon.spriteName = TueIconName;
			break;
		case EventQuestTopPageController.DailyQuestType.Wed:
			DayIcon.spriteName = WedIconName;
			break;
		case EventQuestTopPageController.DailyQuestType.Thu:
			DayIcon.spriteName = ThuIconName;
			break;
		case EventQuestTopPageController.DailyQuestType.Fri:
			DayIcon.spriteName = FriIconName;
			break;
		case EventQuestTopPageController.DailyQuestType.Sat:
			DayIcon.spriteName = SatIconName;
			break;
		case EventQuestTopPageController.DailyQuestType.Other:
			DayIcon.spriteName = OtherIconName;
			endDate = DateTime.Parse(model.endDate);
			break;
		}

        //報酬アイコン表示タイトル
        if( model.rewardKind == 2 ){
            RewardIconTitle.spriteName = "comp_item";
        }

		_eventEndTime = "23:59:59";
		if( model.dayQuestType == (int)EventQuestTopPageController.DailyQuestType.Other ){
			_eventEndTime = model.endDate;
		}

        //報酬アイコンの表示
        GameObject item = NGUITools.AddChild(RewardIconContainer, ItemIconBase);
        ItemIconController itemIconCont = item.GetComponent< ItemIconController >();

        itemIconCont.CategoryId = model.clearCompReward.itemType;
        itemIconCont.ObjectId = model.clearCompReward.itemId;
        itemIconCont.CardImg = model.clearCompReward.unitImg;
        // isGet is 1 only when MustDisplayGetMark judges every difficulty complete, and 0
        // otherwise.
        itemIconCont.isGet = MustDisplayGetMark( model ) ? 1 : 0;
        
        itemIconCont.Init();
    }

    /// <summary>
    /// Weekday types, which are numerically below Other, need every difficulty in the cleared
    /// status. The Other type needs each difficulty's obtained list to match its obtainable list in
    /// length. Any larger type value returns false, and an empty difficulties array returns true
    /// for both checked kinds.
    /// </summary>
    private bool MustDisplayGetMark( DayQuestDataModel model ) {

        if( model.dayQuestType < (int)EventQuestTopPageController.DailyQuestType.Other ) {
            foreach( DayQuestDifficultyModel difficulty in model.difficulties ) {
                if( difficulty.status != DayQuestDifficultyModel.STATUS_CLEARED ) {
                    return false;
                }
            }
            return true;
            
        } else if( model.dayQuestType == (int)EventQuestTopPageController.DailyQuestType.Other ) {
            foreach( DayQuestDifficultyModel difficulty in model.difficulties ) {
                if( difficulty.obtainedItem.Length != difficulty.obtainableItem.Length ) {
                    return false;
                }
            }
            return true;
        }

        return false;
    }

	void OnDailyBannerInfoClicked(){
        // Taps that arrive before a model is assigned are ignored.
        if (model == null)
            return;

        BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
        battleSelectedModel.battleType = BattleType.DAILY;
        battleSelectedModel.questId = model.dayQuestId;

        Singleton<DataBase>.Instance.SetModel<DayQuestDataModel>(model);

        Singleton<PageSwitchManager>.Instance.SwitchPage("events/daily_quest_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new DailyQuestDatailPagePretask(), null);
    }
}
