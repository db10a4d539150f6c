/*
 * Shows the next friend ahead in a competition battle, with their name, ranking and remaining
 * metres. Init builds a list of friends at strictly increasing distances and subscribes UpdateUI
 * to OnUpdateNextFriendInfo. Each call either updates the remaining metres or, once that friend is
 * passed, moves on to the next one. After the last friend it unsubscribes and hides.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventQuestNextUserInfoController : UIControllerBase {
    public UILabel nameLabel;
    public UILabel rankingLabel;
    public UILabel distanceLabel;
    public UITexture unitTexture;

    public BattleContext battleContext { set; get; }
    public FriendDistanceModel[] model { set; get; }
    private int _crntIndex = 0;

    private List<FriendDistanceModel> uniqueDistanceModel = new List<FriendDistanceModel>();
    public void Init() {
        if (model == null)
            return;

        //重複するものはリストに含めない。
        int tmp = 0;
        foreach ( FriendDistanceModel friendDistanceModel in model ) {

            if (tmp >= friendDistanceModel.distance)
                continue;

            uniqueDistanceModel.Add(friendDistanceModel);
            tmp = friendDistanceModel.distance;
        }

        SetLabels ();
        SetTexture();

        if (uniqueDistanceModel.Count > 0) {
            battleContext.OnUpdateNextFriendInfo += this.UpdateUI;
            gameObject.SetActive (true);
        }
    }

    public void UpdateUI(int distance) {
        // Reaching a friend moves on to the next one, and SetLabels then shows that friend's full
        // distance until the next call shows the remainder.
        if (uniqueDistanceModel [_crntIndex].distance <= distance) {
            if (_crntIndex < uniqueDistanceModel.Count - 1) {
                _crntIndex++;
                SetLabels ();
                SetTexture ();
            } else {
                battleContext.OnUpdateNextFriendInfo -= this.UpdateUI;
                gameObject.SetActive (false);
            }


        } else {
            distanceLabel.text = "あと " + (uniqueDistanceModel [_crntIndex].distance - distance).ToString () + " m";
        }
    }

    public void SetLabels() {
        if (uniqueDistanceModel.Count <= 0)
            return;
        nameLabel.text = uniqueDistanceModel[_crntIndex].userName;
        rankingLabel.text = "NEXT " + uniqueDistanceModel[_crntIndex].ranking.ToString() + " 位";
        distanceLabel.text = "あと " + uniqueDistanceModel[_crntIndex].distance.ToString() + " m";
    }

    public void SetTexture(){
        if (uniqueDistanceModel.Count <= 0)
            return;
        TextureModel tm = TextureListModel.GetTextureModel ("unit/icon", uniqueDistanceModel[_crntIndex].unitImg + ".png");
        if (tm != null) {
            unitTexture.mainTexture = tm.Texture;
        }
    }
}
