/*
 * Base for event top page banners: subclasses override Init and set endDate, and every frame
 * Update refreshes the remaining-time label from it.
 */
using UnityEngine;
using System;

public class EventQuestTopPageBannerBaseController : UIControllerBase {

    public UILabel QuestTitle;
    public UILabel SubTitle;

    public UILabel RemainingTime;

    protected DateTime endDate;

    public virtual void Init() {
    }

    void Update() {
        RemainingTime.text = Singleton<TimerUtility>.Instance.GetRemainDayOrTime(endDate);

    }
}
