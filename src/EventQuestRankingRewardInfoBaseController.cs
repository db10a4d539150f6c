/*
 * Shows one ranking reward as an item icon with a name label.
 */
using UnityEngine;

public class EventQuestRankingRewardInfoBaseController : UIControllerBase {

    public GameObject itemIconContainer;
    public GameObject itemIcon;

    public UILabel rewardName;

    public EventQuestRankingRewardModel model { set; get; }

    public void Init() {
		rewardName.text = model.name + " x " + model.quantity;

		// Item types 4, 5 and 7 put a percentage after the name and other types a quantity, so a
		// quantity of 3 reads name x 3 and a percentage of 10 reads name x 10%.
		if (model.itemType == 4 || model.itemType == 5 || model.itemType == 7){
			rewardName.text = model.name + " x " + model.percentage + "%";
        } else {
            rewardName.text = model.name + " x " + model.quantity;
        }

        GameObject go = NGUITools.AddChild(itemIconContainer, itemIcon);
        ItemIconController itemIconCont = go.GetComponent< ItemIconController >();
        itemIconCont.CategoryId = model.itemType;
        itemIconCont.ObjectId = model.itemId;
		itemIconCont.CardImg = model.unitImg;

        itemIconCont.Init();
    }
}
