/*
 * Labels a reward distance band each time it is enabled and can light its button sprite.
 */
using UnityEngine;

public class EventQuestRewardDistanceBaseController : UIControllerBase {

	public UISprite btn;
	public UILabel distanceLabel;

	public EventQuestRankingRewardListModel model { set; get; }

	void OnEnable(){
		// Zero means an open bound: 100 and 500 give 100m ~ 500m, 100 and 0 give 100m ~, 0 and 500
		// give ~ 500m, and both zero give an empty label.
		if (model.lowerDistance != 0
		    && model.upperDistance != 0) {
			distanceLabel.text = model.lowerDistance + "m ~ " + model.upperDistance + "m";
		}else if( model.lowerDistance != 0){
			distanceLabel.text = model.lowerDistance + "m ~";
        }
        else if (model.upperDistance != 0 ) {
			distanceLabel.text = "~ " + model.upperDistance + "m";
		}
        else{
            distanceLabel.text = string.Empty;
        }
	}

	public void isFirstBtn(){
		btn.spriteName = "btn_on";
	}
}
