/*
 * Tracks the next unobtained distance reward during a competition battle. Init keeps the targets
 * whose first reward is not yet obtained, shows the current and the following reward icons, and
 * subscribes UpdateUI to the battle context's OnUpdateNextRewardInfo. Each UpdateUI call compares
 * the run distance with the current target and updates the remaining metres. When the target is
 * reached it plays a get animation and advances once that animation stops. After the last target
 * is reached it unsubscribes and hides.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventQuestNextRewardInfoController : MonoBehaviour {
    public UILabel distanceLabel;
    public GameObject itemIconContainer;
    public GameObject itemIconBase;

    public Animation itemGetAnim;
    public GameObject nextItemContainer;

    public BattleContext battleContext { set; get; }
    public CompetitionQuestTargetDistanceModel[] model { set; get; }
    /// <summary>
    /// Index into uniqueDistanceModel of the reward currently being counted towards.
    /// </summary>
    private int _crntIndex = 0;
    /// <summary>
    /// True from the moment the get animation starts until the index advances, so the animation and
    /// fade start only once per reward.
    /// </summary>
    private bool _itemGetAnimPlaying = false;
    private Vector3 _baseItemPos;
    private Vector3 _baseItemScale;

    /// <summary>
    /// Targets are kept in the model's array order, and UpdateUI walks them one at a time in that
    /// order.
    /// </summary>
    private List<CompetitionQuestTargetDistanceModel> uniqueDistanceModel = new List<CompetitionQuestTargetDistanceModel>();
    /// <summary>
    /// model and battleContext must be set before this runs, and a null model leaves everything
    /// untouched.
    /// </summary>
    public void Init() {
        if (model == null)
            return;

        foreach (CompetitionQuestTargetDistanceModel targetDistanceModel in model) {

            if (targetDistanceModel.distanceItem [0].wasObtained)
                continue;

            uniqueDistanceModel.Add(targetDistanceModel);
        }

        SetLabels ();
        SetTexture();
        SetNextTexture();

        // With no remaining rewards the object is never activated and never subscribes.
        if (uniqueDistanceModel.Count > 0) {
            battleContext.OnUpdateNextRewardInfo += this.UpdateUI;
            gameObject.SetActive (true);
        }

        // The container's starting position and scale are saved so each advance can restore them
        // after the get animation.
        _baseItemPos = itemIconContainer.transform.position;
        _baseItemScale = itemIconContainer.transform.localScale;
    }

    public void UpdateUI(int distance) {
        // A target counts as reached when distance meets or passes it, so distance 300 triggers
        // the get branch for a target of 300.
        if (uniqueDistanceModel [_crntIndex].distance <= distance) {
            //ゲットしたらアニメ発生
            if (!_itemGetAnimPlaying) {
                itemGetAnim.Play();
                _itemGetAnimPlaying = true;
                // Fades the current icon to transparent over one second alongside the animation.
                GameObject go =  itemIconContainer.transform.GetChild(0).gameObject;
                TweenAlpha.Begin(go, 1.0f, 0.0f);
            }

            // While a later target exists, the label counts down to it; with the next target at
            // 500 and distance 320 it shows 180 m.
            if (_crntIndex < uniqueDistanceModel.Count - 1) {
                distanceLabel.text = "[ffd11b]" + (uniqueDistanceModel [_crntIndex + 1].distance - distance).ToString () + "[-] m";

                //get animが終了したら　次の報酬を地味に表示させる
                if (!itemGetAnim.isPlaying) {

                    //アイテム表示のリセット
                    itemIconContainer.transform.position = _baseItemPos;
                    itemIconContainer.transform.localScale = _baseItemScale;

                    _crntIndex++;
                    SetTexture ();
                    SetNextTexture();

                    _itemGetAnimPlaying = false;
                }
            } else {
                // The final reward has been reached, so the controller stops listening and hides.
                battleContext.OnUpdateNextRewardInfo -= this.UpdateUI;
                gameObject.SetActive (false);
            }
        } else {
            distanceLabel.text = "[ffd11b]" + (uniqueDistanceModel [_crntIndex].distance - distance).ToString () + "[-] m";
        }
    }

    public void SetLabels() {
        if (uniqueDistanceModel.Count <= 0)
            return;
        distanceLabel.text = "[ffd11b]" + uniqueDistanceModel[_crntIndex].distance.ToString() + "[-] m";
    }

    public void SetTexture(){
        foreach (Transform t in itemIconContainer.transform) {
            GameObject.Destroy(t.gameObject);
        }

        if (uniqueDistanceModel.Count <= 0)
            return;

        GameObject go = NGUITools.AddChild(itemIconContainer, itemIconBase);
        ItemIconController itemIconCont = go.GetComponent< ItemIconController >();

        itemIconCont.CategoryId = uniqueDistanceModel[_crntIndex].distanceItem[0].itemType;
        itemIconCont.ObjectId = uniqueDistanceModel[_crntIndex].distanceItem[0].itemId;
        itemIconCont.CardImg = uniqueDistanceModel[_crntIndex].distanceItem[0].unitImg ;
        //Grid != NGUITools.AddChildなので、depth調整しとく
        itemIconCont.ItemSprite.depth += 10;
        itemIconCont.ItemTexture.depth += 10;
        itemIconCont.Init();
    }

    public void SetNextTexture() {
        foreach (Transform t in nextItemContainer.transform) {
            GameObject.Destroy(t.gameObject);
        }

        if (uniqueDistanceModel.Count <= 0)
            return;

        //既に最後の要素を指しているなら return
        if (_crntIndex + 1 > uniqueDistanceModel.Count - 1)
            return;

        GameObject go = NGUITools.AddChild(nextItemContainer, itemIconBase);
        ItemIconController itemIconCont = go.GetComponent< ItemIconController >();

        itemIconCont.CategoryId = uniqueDistanceModel[_crntIndex + 1].distanceItem[0].itemType;
        itemIconCont.ObjectId = uniqueDistanceModel[_crntIndex + 1].distanceItem[0].itemId;
        itemIconCont.CardImg = uniqueDistanceModel[_crntIndex + 1].distanceItem[0].unitImg ;
        itemIconCont.Init();
    }
}
