/*
 * Fills a competition quest banner on the event top page from a CompetitionQuestDataModel. Tapping
 * it records the quest as the selected competition battle and switches to the event quest detail
 * page. Init shows the title, the user's distance and the end time used by the base class
 * countdown. It also shows the first target distance whose first reward has not yet been obtained.
 */
using UnityEngine;
using System;


public class CompetitionQuestBannerInfoBaseController : EventQuestTopPageBannerBaseController {

    public UISprite DayIcon;

    public UILabel NextRewardDistance;
    public UILabel MaxDistance;
    public GameObject RewardArea;
    public GameObject RewardIconContainer;
    public GameObject ItemIconBase;

    #region Property
    public CompetitionQuestDataModel model { get; set; }
    #endregion

    public void Awake() {
        // The handler is registered by method name, so renaming OnBannerClicked breaks the link.
        RegistUIButton(gameObject, "OnBannerClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
    }

    public override void Init(){
        QuestTitle.text = model.competitionQuestName;
        MaxDistance.text = model.userDistance + "m";
        // endDate drives the remaining-time label in the base class Update, and a malformed date
        // string throws here.
        endDate = DateTime.Parse(model.endDate);

        //未取得のアイテムの中で、一番近いアイテムを表示
        foreach (CompetitionQuestTargetDistanceModel targetDistanceModel in model.targetDistance) {
            // Only each target's first reward decides. Targets are checked in array order and the
            // loop stops at the first unobtained one, so when every reward is obtained no icon is
            // added and RewardArea is not activated here.
            if (!targetDistanceModel.distanceItem [0].wasObtained) {
                NextRewardDistance.text = "あと[ffd11b]" + targetDistanceModel.distance + "m[-]でGet!";
                GameObject go = NGUITools.AddChild(RewardIconContainer, ItemIconBase);
                ItemIconController itemIconController = go.GetComponent<ItemIconController> ();
                itemIconController.CategoryId = targetDistanceModel.distanceItem [0].itemType;
                itemIconController.ObjectId = targetDistanceModel.distanceItem [0].itemId;
                itemIconController.CardImg = targetDistanceModel.distanceItem [0].unitImg;
                itemIconController.Init();
                RewardArea.SetActive(true);
                break;
            }
        }

    }

    private void OnBannerClicked() {
        // Taps that arrive before a model is assigned do nothing.
        if (model == null)
            return;

        BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
        battleSelectedModel.battleType = BattleType.COMPETITION;
        battleSelectedModel.questId = model.competitionQuestId;

        Singleton<PageSwitchManager>.Instance.SwitchPage("events/event_quest_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new EventQuestDetailPagePretask(), null);
    }
}
