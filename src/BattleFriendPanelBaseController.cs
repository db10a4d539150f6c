/*
 * Places a friend's marker panel in the battle scene at that friend's distance, shows their name
 * and unit icon, and then shows or hides itself as the battle context reports distance through
 * OnFriendPanelDisp.
 */
using UnityEngine;

public class BattleFriendPanelBaseController : UIControllerBase {

	public UITexture unit;
	public UILabel userName;

	public BattleContext battleContext {
		set;
		get;
	}
	public FriendDistanceModel model {
		set;
		get;
	}

	/// <summary>
	/// model and battleContext must be set before this runs, and each call adds one more checkDisp
	/// handler to the event.
	/// </summary>
	public void Init(){
		this.transform.position = new Vector3 (model.distance, -2.9f, 8.0f);
		this.transform.Rotate (20,0,0);
		this.transform.localScale = new Vector3 (0.008f, 0.008f, 0.008f);
		userName.text = model.userName;
		TextureModel tm = TextureListModel.GetTextureModel ("unit/icon", model.unitImg + ".png");
		if (tm != null) {
			unit.mainTexture = tm.Texture;
		}
		battleContext.OnFriendPanelDisp += this.checkDisp;
	}

	public void checkDisp( int distance ){
		// The panel appears within the 10 units before the friend's distance, so for distance 100
		// it turns on anywhere from 90 to 100.
		if (model.distance - 10 <= distance && model.distance >= distance && !this.gameObject.activeSelf) {
			this.gameObject.SetActive(true);
		}
		// Once the reported distance is 10 past the friend (110 for distance 100), the panel hides
		// and unsubscribes, so it never comes back.
		if (model.distance + 10 <= distance) {
			if( this.gameObject.activeSelf ){
				this.gameObject.SetActive(false);
			}
			battleContext.OnFriendPanelDisp -= this.checkDisp;
		}
	}
}
