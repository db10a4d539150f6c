/*
 * Shows one reward from a RewardItemEffectModel as a freshly built item icon with a name label,
 * replacing any icon already under itemIconRoot.
 */
using UnityEngine;

public class DropItemBaseController : MonoBehaviour {

	public GameObject itemIconRoot;
    public GameObject itemIcon;

    public UILabel itemName;

	public void Init(RewardItemEffectModel model) {
        GameObjectUtility.ClearChildren(itemIconRoot);
        GameObject go = GameObjectUtility.AddChild(itemIconRoot, itemIcon);
        ItemIconController controller = go.GetComponent< ItemIconController >();
        controller.CategoryId = model.itemType;
        controller.ObjectId = model.itemId;
		controller.CardImg = model.unitImg;
        controller.Init();

        //過去の仕様では、itemtype=4ならGold, itemtype=3,5,6,7ならmodel.nameをnameとして表示して、その後×itemIdを付けていたが
        //itemtypeをみて×の後の表示を分けるように
     
		switch( model.itemType ) {
        case 4:
            itemName.text = string.Format("{0} × {1}", "Gold", model.itemId);
            break;

        case 3:
        case 5:
        case 6:
        case 7:
            itemName.text = string.Format("{0} × {1}", model.name, model.itemId);
            break;

        default:
            itemName.text = model.name;
            break;
        }
    }
}
