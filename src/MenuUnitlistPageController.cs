/*
 * Shows the unit collection as a recycled scroll list. OnEnable reads CollectionListModel from the
 * DataBase, and load rebuilds a lookup of owned units, the master ordering and a small pool of row
 * objects. UIWrapContent calls onInitializeScrollItem to bind each row to a master index, and the
 * unit is shown and clickable only when it is in the owned map. Tapping an owned row stores a
 * UnitSelectedModel and switches to the unit detail page; the return button goes back to the menu
 * top page. Both first set the click mask that blocks further taps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ユニット図鑑一覧ページ Controller
/// </summary>
public class MenuUnitlistPageController : UIControllerBase
{
	public UICamera NGUICamera;
    public UILabel LabelUnit;
    public GameObject ReturnButton;

    public GameObject BookBase;
	public GameObject UnitBase;
	public GameObject UnitGrid;

    /// <summary>
    /// When the DataBase has no model, OnEnable skips load, and the rows from any earlier load stay
    /// as they were.
    /// </summary>
    CollectionListModel collectionListModel = null;
	/// <summary>
	/// Master order of collection sort keys; position i here is the realIndex the scroll view asks
	/// to bind.
	/// </summary>
	List<int> collectionSort = new List<int>();
	/// <summary>
	/// Owned entries keyed by collection sort; a key that is in collectionSort but missing here
	/// shows as an empty row.
	/// </summary>
	Dictionary<int, CollectionDetailModel> modelMap = new Dictionary<int, CollectionDetailModel>();
	/// <summary>
	/// Rows created by load, kept so the next load can destroy them.
	/// </summary>
	List<GameObject> bookRows = new List<GameObject>();
    
    void Awake ()
    {
        if ( ReturnButton != null )
        {
            RegistUIButton( ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick );
        }
    }

	void OnEnable ()
    {
        collectionListModel = Singleton<DataBase>.Instance.GetModel<CollectionListModel>();
        if ( collectionListModel != null ) {
            load();
        }
        
        SetAtlasTexture();
    }

    public void OnUnitClicked( GameObject sender )
    {
        BlockUserClickAfterFirstClick();

        UnitSelectedModel unitSelectedModel = ScriptableObject.CreateInstance<UnitSelectedModel>();
        // Only rows holding an owned model are registered for this handler, so the sender's model
        // was set by onInitializeScrollItem.
        unitSelectedModel.collectionModel = sender.GetComponent<BookBaseController>().model;
        Singleton<DataBase>.Instance.SetModel<UnitSelectedModel>( unitSelectedModel );

        PageSwitchManager.Instance.SwitchPage( "unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitDetailPretask( 0 ) );
    }

    public void OnReturnButtonClicked()
    {
        BlockUserClickAfterFirstClick();
        PageSwitchManager.Instance.SwitchPage( "menu_top_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean, new MenuPagePretask() );
    }

	private void load()
    {
		modelMap.Clear();
		collectionSort.Clear();
		foreach (CollectionDetailModel model in collectionListModel.collectionList) {
			// If two entries share a key, the later one overwrites the earlier.
			modelMap [model.unitDetail.collectionSort] = model;
		}

		int totalCount = 0;
		foreach (UnitMstSortModel model in collectionListModel.unitMstSortList)
		{
			collectionSort.Add(model.collectionSort);
			// Counts master entries that have an owned model; for example, 300 master units with
			// 12 owned gives 12.
			if(modelMap.ContainsKey(model.collectionSort)) {
				totalCount++;
			}
		}

        // NGUI colour markup tints only the owned count, as in "[ffd11b]12[-]/300".
        LabelUnit.text = string.Format("[ffd11b]{0}[-]/{1}", totalCount, collectionListModel.unitMstSortList.Length);

		UIWrapContent scrollView = UnitGrid.GetComponent<UIWrapContent>();
		int numInScrollView = scrollView.maxVisibleCount;
		// The row count is capped at the scroll view's visible maximum: for example, 10 visible
		// slots and 4 master entries make 4 rows, while maxCount still covers every entry.
		if (collectionListModel.unitMstSortList.Length < numInScrollView) {
			numInScrollView = collectionListModel.unitMstSortList.Length;
		}

		scrollView.maxCount = collectionListModel.unitMstSortList.Length;
		scrollView.onInitializeItem = onInitializeScrollItem;

		foreach (GameObject row in bookRows) {
			if (row != null) {
				// Detaching takes the row out of the grid at once, because Destroy removes it only
				// at the end of the frame and the reposition below would otherwise still see it.
				row.transform.parent = null;
				Destroy(row);
			}
		}
		bookRows.Clear();

		for (int i = 0; i < numInScrollView; i++) {
            GameObject dumBook = NGUITools.AddChild(UnitGrid, BookBase);
			bookRows.Add(dumBook);

			GameObject dumUnitBase = NGUITools.AddChild(dumBook, UnitBase);

			dumBook.GetComponent<BookBaseController>().unit = dumUnitBase;
			dumUnitBase.SetActive(false);

			// Each new row starts bound to master index i, with -1 passed as the wrap index.
			onInitializeScrollItem(dumBook, -1, i);
		}

		UnitGrid.GetComponent<UIGrid>().repositionNow = true;

		scrollView.Restart();
	}

	private void onInitializeScrollItem(GameObject go, int wrapIndex, int realIndex) {
		if (go == null) {
			return;
		}
		// For an index outside the master list, the row is left as it was.
		if (realIndex < 0 || realIndex >= collectionSort.Count) {
			return;
		}

		UnitBaseController unitBaseCursor = go.GetComponent<BookBaseController>().unit.GetComponent<UnitBaseController>();
		int sort = collectionSort[realIndex];
		CollectionDetailModel model;
		if (modelMap.TryGetValue (sort, out model)) {
			go.GetComponent<UIButtonColorCurve> ().enabled = true;

			go.GetComponent<BookBaseController>().model = model;
			go.GetComponent<BookBaseController>().unit.SetActive(true);

			unitBaseCursor.CollectionModel = model.unitDetail;
			// The unit's own collider is disabled; only the row itself is registered for clicks.
			unitBaseCursor.collider.enabled = false;
			unitBaseCursor.Init ();

			RegistUIButton (go, "OnUnitClicked", UIButtonMessage.Trigger.OnClick);
		} else {
			go.GetComponent<UIButtonColorCurve> ().enabled = false;

			go.GetComponent<BookBaseController>().model = null;
			go.GetComponent<BookBaseController>().unit.SetActive(false);

			// Rows are reused for different indices, so a row that once held an owned unit must
			// lose its handler here.
			UnregistUIButton (go);
		}
	}

    /// <summary>
    /// Sets the same single-click lock as the menu top page. It returns nothing, so callers go on
    /// to switch pages whether or not the lock was already set.
    /// </summary>
    private void BlockUserClickAfterFirstClick()
    {
        // click操作防止(できてない時)
        if( NGUICamera != null &&
            NGUICamera.eventReceiverMask == 1 << Config.LAYER_NONE ){
            return;
        }
        
        // click操作が防止ね状態に変更
        if( NGUICamera!=null ){
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
        }
    }
}
