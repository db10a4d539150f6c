/*
 * Fills one row of a competition ranking list from a CompetitionRankModel, highlights the row when
 * it belongs to the logged-in user, and hands the leader unit to the UnitBaseController on
 * unitBase.
 */
using UnityEngine;

public class EventQuestRankingBaseController : UIControllerBase {

	public UILabel userName;
	public UILabel distance;
    public UILabel combo;
	public GameObject bg;
	public UISprite rankIcon;
	public UILabel rankNum;
	public GameObject ownRankIcon;

	public GameObject unitBase;

	public CompetitionRankModel model { set; get; }

	public void Init() {
		UserDataModel user = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
        userName.text = model.userData.name;
		distance.text = "到達距離:[ffd11b]" + model.distance.ToString () + "[-]m";
        combo.text = "最大コンボ:[ffd11b]" + model.combo.ToString() + "[-]回";
		// A row is matched to the current user by uid, taken from the DataBase's UserDataModel.
		if (user.uid == model.userData.uid) {
			bg.SetActive(true);
			ownRankIcon.SetActive(true);
		}
		// Ranks 1 to 3 get their own sprites. Any other rank uses a shared sprite with its number
		// shown, or a dash when the rank is zero or negative.
		switch (model.rank) {
		case 1:
			rankIcon.spriteName = "img_rank01";
			break;
		case 2:
			rankIcon.spriteName = "img_rank02";
			break;
		case 3:
			rankIcon.spriteName = "img_rank03";
			break;
		default:
			rankIcon.spriteName = "rank_4";
			if( model.rank > 0 ){
				rankNum.text = model.rank.ToString();
			}
			else{
				rankNum.text = "-";
			}
			rankNum.gameObject.SetActive(true);
			break;
		}

		UnitBaseController ctrl = unitBase.GetComponent<UnitBaseController> ();
		ctrl.PartyModel = model.leaderUnit;
        ctrl.Init();
    }
}
