/*
 * Lets a party unit be dragged between slots and swaps it with the unit it is dragged over. A
 * press locks the party page and turns off this collider, so hits report what lies under the
 * finger. The first drag event lifts the unit under DragDropRoot, and later events move it and
 * swap slots. On release the collider comes back on, and Drop puts the unit into its slot and
 * copies the five slots of each party back into the page's party models. mParent holds the slot
 * the unit returns to.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Allows items to be dragged onto objects that have a DragDropContainer script attached to them.
/// </summary>

public class DragDropUnit : MonoBehaviour
{
	#region field

	/// <summary>
	/// Cached version of the transform that this script is operating on; here for speed.
	/// </summary>

	Transform mTrans;
	bool mPressed = false;
	/// <summary>
	/// Holds the touch that began the press, so drag events from other touches are ignored.
	/// </summary>
	int mTouchID = 0;
	bool mIsDragging = false;
	/// <summary>
	/// Records that this script turned stickyPress on, so only that same press turns it off again.
	/// </summary>
	bool mSticky = false;
	Transform mParent;
	UIRoot mRoot;
		
	#endregion
		
	void Drop()
	{
		// place this object in the same container that the target container belongs to
		mTrans.parent = mParent;		
		mTrans.position = mParent.position;
		NGUITools.MarkParentAsChanged(gameObject);
		mParent = mTrans.parent;

		// ゲームオブジェクトを探して
		UnityEngine.Transform unitChild = this.transform.FindChild("Unit");
		if(unitChild != null)
		{
			LayerManager.ChangeLayerRecursively(unitChild, Config.LAYER_UNIT);
		}

		// 所持ユニットを編成済みユニットに移動したら編集パネルを表示する
		UnityEngine.Transform edit = this.transform.FindChild("Panel_Edit");
		if(edit != null)
		{
			edit.gameObject.SetActive(true);
		}

		PartyEditPageController pageController = FindObjectOfType<PartyEditPageController>();

		// デッキユニット編成をパーティ編成情報に反映させる
		if (pageController != null)
		{
			// Party index n maps to party_model[n], so Parties must list the parties in model
			// order. Slot i is read from the child named Unit_1 through Unit_5.
			int partyNumber = 0;
			foreach (var party in pageController.Parties)
			{
				int buttonNumber = 0;
				List<PartyUnitModel> unitList = new List<PartyUnitModel>();

				for (; buttonNumber < 5; ++buttonNumber)
				{	
					var UnitSpriteBG = party.transform.GetChild(0).FindChild("Unit_" + (buttonNumber + 1)).FindChild("Unit_Sprite_BG");
					PartyUnitModel pum = UnitSpriteBG.gameObject.GetComponent<PartySelectBaseController>().model;
					unitList.Add(pum);
				}
				for (int i = 0; i < 5; ++i)
				{
					pageController.party_model[partyNumber].partyUnit[i] = unitList.ToArray()[i];
				}

				++partyNumber;
			}
		}

		if (pageController != null)
			pageController.OnUnLock();
	}

	/// <summary>
	/// Cache the transform.
	/// </summary>

	void Awake()
	{
		mTrans = transform;
		mParent = transform.parent;
	}

	/// <summary>
	/// Plane-based dragging logic.
	/// </summary>

	void OnDrag (Vector2 delta)
	{
		if (mPressed && UICamera.currentTouchID == mTouchID && enabled)
		{
			if (!mIsDragging)
			{
				// The first drag event only sets up the lift, and movement starts with the next
				// event.
				mIsDragging = true;

				// 初期値を格納
				mParent = mTrans.parent;
				mRoot = NGUITools.FindInParents<UIRoot>(gameObject);

				// Re-parent the item
				if (DragDropRoot.root != null)
				{
                    mTrans.parent = DragDropRoot.root;
                }

				// 位置のリセット
				Vector3 pos = mTrans.localPosition;
				pos.z = 0f;
				mTrans.localPosition = pos;

				// 親に通知
				NGUITools.MarkParentAsChanged(gameObject);

				// レイヤーを一番上に
				UnityEngine.Transform unitChild = this.transform.FindChild("Unit");
				if(unitChild != null)
				{
					unitChild.localPosition = new Vector3(0 ,unitChild.localPosition.y, unitChild.localPosition.z );
					
					LayerManager.ChangeLayerRecursively(unitChild, Config.LAYER_FRONT3D);
				}

				// 編成コピーデータ、自身を動かした時には編集させない状態にする。
				UnityEngine.Transform edit = this.transform.FindChild("Panel_Edit");
				if(edit != null)
				{
					edit.gameObject.SetActive(false);
				}
			}
			else
			{
				Collider col = UICamera.lastHit.collider;
				DragDropContainer container = (col != null) ? col.gameObject.GetComponent<DragDropContainer>() : null;

				// A container still moving under iTween is skipped, so a swap cannot start on a
				// unit that is in the middle of a swap. The hovered unit, which must also carry a
				// DragDropUnit, takes this unit's old slot and slides there in 0.1 s. This unit
				// then takes the hovered unit's slot as its new return place.
				if (container != null && container.gameObject.GetComponent<iTween>() == null )
				{
                    mTrans.parent = container.transform.parent;
                    container.transform.parent = mParent;
					
					iTween.MoveTo(container.gameObject, iTween.Hash(
								"position", mParent.position,
								"time", 0.1f
							));

					container.gameObject.GetComponent<DragDropUnit>().RefreshParent ();	//相手にも親情報を更新させている

					NGUITools.MarkParentAsChanged(container.gameObject);
					mParent = mTrans.parent;
                }
				
				//Z値はアプリ起動時にプレハブに対し予め60にしているので平気
				mTrans.localPosition += (Vector3)delta * mRoot.pixelSizeAdjustment;
            }
		}
	}

	void onMoveStart ()
	{
	}

	void onMoveComplete ()
	{
	}
	/// <summary>
	/// OnPress events are used to pick up (and subsequently drop) the item.
	/// </summary>

	void OnPress (bool isPressed)
	{
		if (enabled)
		{
			if (isPressed)
			{
				PartyEditPageController pageController = FindObjectOfType<PartyEditPageController>();
					
				// The page is locked with the current slot on every press, before the check for a
				// repeated press.
				if (pageController != null)
					pageController.OnLock(mParent);

				if (mPressed) return;
					
				// 起動時のみ有効
				mPressed = true;
				mTouchID = UICamera.currentTouchID;
				
				if (!UICamera.current.stickyPress)
				{
					mSticky = true;
					UICamera.current.stickyPress = true;
				}
			}
			else
			{
				mPressed = false;

				if (mSticky)
				{
					mSticky = false;
					UICamera.current.stickyPress = false;
				}
			}

			mIsDragging = false;

			// The collider stays off while the unit is held and comes back on at release, and Drop
			// runs on every release, even when there was no drag.
			Collider col = collider;

			if (col != null)
				col.enabled = !isPressed;
			if (!isPressed)
				Drop();
		}
	}

	// 編成済みユニットのみ実行
	public void RefreshParent()
	{
		mParent = mTrans.parent;
	}
}
