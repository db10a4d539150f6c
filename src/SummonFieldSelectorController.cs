/*
 * Rebuilds a ring of field icons from the SummonFieldSummaryModel array each time it is enabled.
 * Old icons are destroyed, and the template is cloned once per active model. Each clone is linked
 * to its neighbours with wrap-around, and one item is picked for focus. Focus priority, highest
 * first, is: the preferred field, the rotation-content field, an event field, the last isFirst
 * item, then the first created item. The circle is released onto that item two frames later.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ガチャ, クエスト フィールドセレクタ.
/// </summary>
public class SummonFieldSelectorController : UIControllerBase
{
	/// <summary>
	/// 円になってるUI.
	/// </summary>
	public UICircle UiCircle;
	
	/// <summary>
	/// アイテムの元.
	/// </summary>
	public GameObject FieldIconBase;

	/// <summary>
	/// The first item.
	/// </summary>
	public GameObject FirstItem;

	/// <summary>
	/// OnEnable.
	/// </summary>
	void OnEnable()
	{
		// With no models, the existing ring is left as it is.
		SummonFieldSummaryModel[] models = Singleton<DataBase>.Instance.GetModel<SummonFieldSummaryModel[]>();
		if(models == null)
			return;
		
		foreach(Transform child in UiCircle.transform)
		{
			// The template is kept for cloning. FirstItem is cleared when its object is destroyed
			// so that a stale reference is not reused.
			if(child.gameObject != FieldIconBase)
			{
				if(child.gameObject == FirstItem)
				{
					FirstItem = null;
				}
				Destroy(child.gameObject);
			}
		}

		GameObject eventObj = null;
		GameObject rotationContentObj = null;
		GameObject preferredObj = null;

		var param = Singleton<DataBase>.Instance.GetModel<SummonTopPageParamModel>();
		List<GameObject> roundObjs = new List<GameObject>();
		foreach(var model in models)
		{
			// Inactive fields get no icon and are left out of the ring.
			if(!(model.active))
			{
				continue;
			}
			GameObject item = CreateRotateItem();
			if(item != null)
			{
				var itemController = item.GetComponent<FieldIconBaseController>();
				if(itemController != null)
				{
					itemController.SummonIconModel = model;
				}

				if(model.isEvent)
				{
					item.name = "ItemEvent" + model.fieldId.ToString();
					eventObj = item;
				}
				else
				{
					item.name = "Item" + model.fieldId.ToString();
				}
				item.SetActive(true);

				// A field id of 0 means no request, so it never matches.
				if(param != null && param.RotationPanelContentFieldId != 0 && param.RotationPanelContentFieldId == model.fieldId)
				{
					rotationContentObj = item;
				}

				if(param != null && param.PreferredFieldId != 0 && param.PreferredFieldId == model.fieldId)
				{
					preferredObj = item;
				}

				if(FirstItem == null)
				{
					FirstItem = item;
				}

				// isFirst overrides the first-created default; if several are marked, the last one
				// wins.
				if(model.isFirst)
				{
					FirstItem = item;
				}
			}

			roundObjs.Add(item);
		}

		if(param != null)
		{
			// The preferred id is consumed after one use, while the rotation-content id stays set.
			param.PreferredFieldId = 0;
		}

		// These checks run in rising priority, so each later match overwrites the earlier choice.
		if(eventObj != null)
		{
			// 期間モノならそれが絶対.
			FirstItem = eventObj;
		}

		if(rotationContentObj != null)
		{
			FirstItem = rotationContentObj;
		}
		
		if(preferredObj != null)
		{
			FirstItem = preferredObj;
		}

		//ボタン隣接追加
		int roundObjSize = roundObjs.Count;
		// The neighbours wrap around: with 3 items, item 0's previous is item 2 and item 2's next
		// is item 0, and a single item links to itself.
		for(int i = 0; i < roundObjSize; i++)
		{
			GameObject item = roundObjs [i];
			var itemController = item.GetComponent<FieldIconBaseController>();
			if(itemController != null)
			{
				if(i > 0)
				{
					itemController.SetPreviousItem(roundObjs[i-1]);
				}
				else
				{
					itemController.SetPreviousItem(roundObjs[roundObjSize-1]);
				}

				if(i + 1 < roundObjSize)
				{
					itemController.SetNextItem(roundObjs[i+1]);
				}
				else
				{
					itemController.SetNextItem(roundObjs[0]);
				}
			}
		}

		// The template is hidden and the circle is asked to lay out the new children.
		FieldIconBase.SetActive(false);
		UiCircle.repositionNow = true;

		if(FirstItem != null)
		{
			// 生成するタイミングが悪いと選択されないので 2 frame 遅らせて呼ぶ.
			Singleton<CoroutineUtility>.Instance.WaitFramesAndExecute(2, ()=>
			{
				UiCircle.Release(FirstItem);
			});
		}
	}
	
	/// <summary>
	/// Creates the rotate item.
	/// </summary>
	/// <returns>The rotate item.</returns>
	public GameObject CreateRotateItem()
	{
		// NGUITools.AddChild clones the template as a child of the circle.
		GameObject obj = NGUITools.AddChild(UiCircle.gameObject, FieldIconBase);
		return obj;
	}
}
