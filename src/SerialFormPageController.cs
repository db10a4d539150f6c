/*
 * Shows a popup page that lists serial events in a centering grid and lets the user either go back
 * or run a search for the centered event. OnEnable fills the grid once from the database by
 * cloning a template child and limits UI input to the popup layer; OnDisable gives the footer menu
 * its layer back. Both buttons block input, play the SortGroup closing animation and pop the
 * history to find the target page. After the animation's length they switch to that page, pop the
 * history again and broadcast a message to the Page's parent, with the search message carrying the
 * index of the centered event.
 */
using UnityEngine;


public class SerialFormPageController : UIControllerBase
{
	public GameObject	Page;
	public Camera		NGUICamera;
	public GameObject	SortGroup;
	public GameObject	BackButton;
	public GameObject	SearchButton;
	public string		animation_on_name;
	public string		animation_off_name;
	/// <summary>
	/// Holds one template child named DragPanelContentsBase plus the clones made from it; its
	/// UICenterOnChild decides which event counts as selected.
	/// </summary>
	public UIGrid	UIGridSerialEvent;
	
	public SerialFormPageController()
	{
		
	}
	
	private void Awake()
	{
		if(BackButton!=null)
		{
			// Wires the button so a click calls the handler method of that name on this
			// controller.
			RegistUIButton( BackButton, "OnBackButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01" );
		}
		if(SearchButton!=null)
		{
			RegistUIButton( SearchButton, "OnSearchButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01" );
		}
	}
	
	//=========================================================================================
	//-----------------------------------------------------------------------------------------
	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Start()
	{
	}
	
	//-----------------------------------------------------------------------------------------
	/// <summary>
	/// 初期化処理(繰り返し)
	/// </summary>
	private void OnEnable()
	{
		// テクスチャリスト付け替え
		SetAtlasTexture();
		
		if(NGUICamera!=null)
		{
			// While the page is enabled, only the 2D popup layer receives UI events; the button
			// handlers later switch the mask to LAYER_NONE so no input arrives during the closing
			// animation.
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
		}
		
		#region DragPanelの生成
		
		SerialEventDataModel[] temp_array = Singleton<DataBase>.Instance.GetModel<SerialEventDataModel[]>();
		
		GameObject pref_item	= UIGridSerialEvent.transform.FindChild("DragPanelContentsBase").gameObject;
		// A child count of one means only the template exists, so the list is built on the first
		// enable and reused on later enables.
		if ( UIGridSerialEvent.transform.childCount == 1 ){
		
			for ( int i = 0 ; i < temp_array.Length ; ++i ){
				
				GameObject item = Instantiate( pref_item ) as GameObject;
				if( item != null )
				{
					item.SetActive( false );
					// Names are a prefix letter plus the array index, e.g. a3 or b12;
					// getSelectedIndex drops the first character to get the index back.
					if( i < 10 )
					{
						item.name = "a" + i;
					} else
					{
						item.name = "b" + i;
					}
					item.transform.parent	= UIGridSerialEvent.transform;
					GameObjectUtility.Reset(item);
					item.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = string.Format( "{0}" , temp_array[i].eventName );
					item.SetActive(true);
				}
			}
			// The template is hidden so only real entries show; it stays in the grid, so later
			// enables see more than one child and skip the rebuild.
			pref_item.SetActive( false );	
		}
		
		UICenterOnChild temp_UICenterOnChild = UIGridSerialEvent.GetComponent<UICenterOnChild>();
		// Recentering makes a child centered, which getSelectedIndex reads through centeredObject.
		temp_UICenterOnChild.Recenter();
		
		#endregion

		// フッターメニュー操作レイヤ変更
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
	}
	
	//-----------------------------------------------------------------------------------------
	/// <summary>
	/// 後片付け処理
	/// </summary>
	private void OnDisable()
	{
		// フッターメニュー操作レイヤ変更
		FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
	}
	
	//=========================================================================================
	
	/// <summary>
	/// 戻るボタンが押された
	/// </summary>
	public void OnBackButtonClicked()
	{
		if(NGUICamera!=null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		
		// The handler acts only when SortGroup has a clip named animation_off_name; that clip's
		// length sets the delay before the page switch.
		foreach (AnimationState state in SortGroup.animation)
		{
			if (state.name == animation_off_name)
			{
				// アニメーション
				SortGroup.animation.Play (animation_off_name);
				
				if (Singleton<CoroutineUtility>.Instance != null)
				{
					// The first pop yields the page to return to; if it is null or empty, no
					// switch is scheduled.
					string page = PageRoot.PopHistory();
					if (!string.IsNullOrEmpty(page))
					{
						Singleton<CoroutineUtility>.Instance.WaitAndExecute (state.length, delegate()
						{
							// ページ遷移
							Singleton<PageSwitchManager>.Instance.SwitchPage (page, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal);
							
							// 自身の履歴を削除して戻っていることが分からないように
							PageRoot.PopHistory();
							
							// 親のフォームページに戻りを通知する
							Page.transform.parent.BroadcastMessage("ExecuteBackMessage", null, SendMessageOptions.DontRequireReceiver);
						});
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// 検索ボタンが押された
	/// </summary>
	public void OnSearchButtonClicked()
	{
		if(NGUICamera!=null)
		{
			NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		}
		
		foreach (AnimationState state in SortGroup.animation)
		{
			if (state.name == animation_off_name)
			{
				// アニメーション
				SortGroup.animation.Play (animation_off_name);
				
				if (Singleton<CoroutineUtility>.Instance != null)
				{
					string page = PageRoot.PopHistory();
					if (!string.IsNullOrEmpty(page))
					{
						Singleton<CoroutineUtility>.Instance.WaitAndExecute (state.length, delegate()
						{
							// ページ遷移
							Debug.Log("OnSearchButtonClicke : " + page);
							Singleton<PageSwitchManager>.Instance.SwitchPage (page, PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal);
							
							// 自身の履歴を削除して戻っていることが分からないように
							PageRoot.PopHistory();
							
							// 親のフォームページ検索を実行させる
							int type = getSelectedIndex();
							// Receivers of ExecuteSortMessage get a one-element array holding the
							// selected event index.
							int[] data = new int[]{ type };
							Page.transform.parent.BroadcastMessage("ExecuteSortMessage", data, SendMessageOptions.DontRequireReceiver);
						});
					}
				}
				break;
			}
		}
	}
	
	private int getSelectedIndex() {
		int ret;
		
		// Drops the prefix letter from the centered child's name, so "b12" gives "12".
		string game_object_name = UIGridSerialEvent.GetComponent<UICenterOnChild>().centeredObject.gameObject.name.Substring(1);
		bool result = int.TryParse ( game_object_name , out ret );
		// If the rest of the name is not a number, index 0 is returned.
		if( result == false ){
			Debug.LogWarning ( "getSelectedBattleType : " + ret + " unvalid game object name" );
			ret = 0;
		}
		
		return ret;
	}
	
}
