/*
 * Fills one difficulty row of a daily quest detail page from a DayQuestDifficultyModel. The row
 * shows a level title, stamina cost, enemy level, a status icon and a rank sprite. It also lays
 * out a grid of obtainable reward icons, with the already obtained ones marked. Init adds icons to
 * ItemGrid without clearing existing children, so each row expects a single call.
 */
using UnityEngine;

public class DailyQuestDetailBannerInfoBaseController : UIControllerBase {

    public string questTitleName { get; set; }

	public UILabel titleAndLevelLabel;
	public UILabel useStaminaLabel;
	public UILabel enemyLevelLabel;

	public GameObject ItemGrid;
	public GameObject ItemIconBase;

	public UISprite FrameBG;

    #region Property
    public DayQuestDifficultyModel model { get; set;}
    #endregion

	public GameObject NewIcon;
	public GameObject ClearIcon;
    public UISprite RankIcon;

    public void Init(){
		titleAndLevelLabel.text = "クエスト Lv [ffd800]" + model.dayQuestDifficulty + "[-]";
		useStaminaLabel.text = model.useStamina.ToString();
        enemyLevelLabel.text = model.enemyLevel.ToString();

		// Not cleared shows the new icon and cleared shows the clear icon, while reset or any
		// other status leaves both as they are.
		switch(model.status){
		case DayQuestDifficultyModel.STATUS_NOT_CLEARED:
			NewIcon.SetActive(true);
			break;
		case DayQuestDifficultyModel.STATUS_RESET:
			break;
		case DayQuestDifficultyModel.STATUS_CLEARED:
			ClearIcon.SetActive(true);
			break;

		}

        //ランク表示
        switch (model.rank) {
            case "s":
                RankIcon.spriteName = "icon_s";
                break;
            case "a" :
                RankIcon.spriteName = "icon_a";
                break;
            case "b":
                RankIcon.spriteName = "icon_b";
                break;
            case "c":
                RankIcon.spriteName = "icon_c";
                break;
            case "d":
                RankIcon.spriteName = "icon_d";
                break;
            default:
                RankIcon.spriteName = "icon_none";
                break;
        }
        
        //獲得可能リストにある報酬アイテムを表示
        GameObject item;
        ItemIconController itemIconCont;
        foreach(RewardDataModel targetReward in model.obtainableItem) {
            item = NGUITools.AddChild(ItemGrid, ItemIconBase);
            itemIconCont = item.GetComponent< ItemIconController >();
            itemIconCont.CategoryId = targetReward.itemType;
            itemIconCont.ObjectId = targetReward.itemId;
            itemIconCont.CardImg = targetReward.unitImg;

            //入手済リストにある場合には、isGetフラグを立てる
            foreach( RewardDataModel gottenItem in model.obtainedItem) {
                if( targetReward.dropItemMstId == gottenItem.dropItemMstId) {
                    itemIconCont.isGet = 1;
                    break;
                }
            }
            
            itemIconCont.Init();
        }

        // Asks the UIGrid to lay out the newly added icons.
        ItemGrid.GetComponent< UIGrid > ().repositionNow = true;

    }
}
