/*
 * Filters and orders unit or friend rows that already exist as children of a UI grid, working on
 * scene objects instead of model data. SortUnits and SortFriends walk the grid's children and pass
 * each to SortByType, which shows or hides it and collects the shown ones. SortByOrder then sorts
 * that list with an insertion sort keyed by getDataToCompare and writes zero-padded indices into
 * object names through RenameToSort. The grid is finally flagged to sort and reposition, so the
 * new names decide the layout. setVisible and RenameToSort pick the object to act on from the
 * UnitSortIndicatorModel flag and the hierarchy.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

public class UISortUtility {
	/// <summary>
	/// Reference point for getSecondFromDate; only differences between keys matter, so every key
	/// must be measured from this same value.
	/// </summary>
	private static readonly DateTime referenceDateTime = new DateTime(1970,1,1);
	
	/// <summary>
	/// ユニットタイプでソートする
	/// </summary>
	/// <param name="Grid">ユニットが格納されているGrid</param>
	/// <param name="UnitBase">生成したプレファブの種</param>
	/// <param name="type">ソートタイプ</param>
	/// <param name="order">昇順降順</param>
	public static void SortUnits( GameObject Grid, GameObject UnitBase, int type, int order )
	{
		// Collects only the rows that stay visible; hidden rows keep their names and are not
		// reordered.
		List<GameObject> listToSort = new List<GameObject>();
		
		//現在のグリッドを見ていき、タイプにあわせてリストに格納し表示非表示
		foreach( Transform child in Grid.transform ) {
			// The prefab template sits in the same grid and must not be filtered, shown or
			// renamed.
			if( child.gameObject != UnitBase ) { //種は除く
				SortByType( child.gameObject, type, listToSort );
			}
		}

		// Order 0 skips renaming, so rows keep their existing names and thus their current order.
		if( 0 != order ) {
			SortByOrder( listToSort, order );
		}
		
		// Both flags are set even for order 0 so the grid lays out again after rows were hidden or
		// shown.
		Grid.GetComponent<UIGrid>().sorted = true;
		Grid.GetComponent<UIGrid>().repositionNow = true;

		listToSort.Clear();
	}
	
	/// <summary>
	/// フレンド一覧画面でユニットタイプでソートする
	/// </summary>
	/// <param name="Grid">フレンドユニットが格納されているGrid</param>
	/// <param name="type">ソートタイプ(ユニットタイプ)</param>
	/// <param name="order">ソートタイプ(昇順降順)</param>
	public static void SortFriends( GameObject Grid, int type, int order )
	{
		List<GameObject> listToSort = new List<GameObject>();
		
		//現在のグリッドを見ていき、タイプにあわせてリストに格納し表示非表示
		foreach( Transform child in Grid.transform ) {
			// Friend rows hold the unit under Unit/UnitBase(Clone); rows without it are skipped
			// and left as they are.
			Transform unitBase = child.transform.Find( "Unit/UnitBase(Clone)" );
			
			if( ( unitBase != null ) ) {
				// The parent passed here is the Unit object, which SortByType resolves to its
				// first child.
				SortByType( unitBase.parent.gameObject, type, listToSort ); 
			} 
		}
		
		// 日付順はフレンドのログイン日時で並べる
		if( order == 1 ) {
			// Codes 1 and 2 become 15 and 16 so getDataToCompare reads the friend's
			// userData.updateDate instead of the unit's createDate; 15 is odd and so still sorts
			// descending.
			order = 15; 
		} else if ( order == 2 ) {
			order = 16;
		}
		
		if( order != 0 ) {
			SortByOrder( listToSort, order );
		}
		
		Grid.GetComponent<UIGrid>().sorted = true;
		Grid.GetComponent<UIGrid>().repositionNow = true;
		
		listToSort.Clear();
	}

	/// <summary>
	/// タイプ別のソート
	/// </summary>
	/// <param name="child">ソートするオブジェクト</param>
	/// <param name="type">ソートタイプ</param>
	/// <param name="listToSort">ソートリスト</param>
	private static void SortByType( GameObject child, int type, List<GameObject> listToSort )
	{
		//ユニットをソートする場合とフレンドをソートする場合では見る階層が違うため調整する
		GameObject go = ( child.name == "Unit" ) ? child.transform.GetChild(0).gameObject : child;
		// Type 0 shows every row; codes 1 to 4 keep one battle type and 5 to 9 one attribute, read
		// from the UnitBaseController on go.
		switch( type ) { 
		case 0:
			setVisible( go, true );
			listToSort.Add( go );
			break;

		//戦闘タイプ
		case 1:
			SortByBattleType( go, UnitBaseController.BattleType.Near, listToSort );
			break;
		case 2:
			SortByBattleType( go, UnitBaseController.BattleType.Far, listToSort );
			break;
		case 3:
			SortByBattleType( go, UnitBaseController.BattleType.Magic, listToSort );
			break;
		case 4:
			SortByBattleType( go, UnitBaseController.BattleType.Recovery, listToSort );
			break;

		//属性タイプ
		case 5: 
			SortByAttributeType( go, UnitBaseController.UnitAttribute.Fire, listToSort );
			break;
		case 6:
			SortByAttributeType( go, UnitBaseController.UnitAttribute.Water, listToSort );
			break;
		case 7:
			SortByAttributeType( go, UnitBaseController.UnitAttribute.Wind, listToSort );
			break;
		case 8:
			SortByAttributeType( go, UnitBaseController.UnitAttribute.Light, listToSort );
			break;
		case 9:
		    SortByAttributeType( go, UnitBaseController.UnitAttribute.Dark, listToSort );
			break;
			
		// An unknown type neither changes visibility nor collects the row, so it drops out of the
		// ordering but stays as displayed.
		default:
			Debug.LogWarning( "SortByType : " + type + " unknown type" );
			break;
		}

	}
	
	/// <summary>
	/// 戦闘(Battle)タイプ別に一覧に表示するか決める
	/// </summary>
	/// <param name="child">childGameObject</param>
	/// <param name="type">Battleタイプ</param>
	/// <param name="list">昇順・降順ソートに使うリスト</param>
	private static void SortByBattleType( GameObject child, UnitBaseController.BattleType type, List<GameObject> list )
	{
		//継承先のGameObjectならUnitBaseControllerがついている
		if( child.GetComponent<UnitBaseController>().type == type ) {
			setVisible( child, true );
			list.Add( child );
		} else {
			setVisible( child, false );
		}
	}

	/// <summary>
	/// 属性タイプ別に一覧に表示するか決める
	/// </summary>
	private static void SortByAttributeType( GameObject child, UnitBaseController.UnitAttribute attr, List<GameObject> list )
	{
		if( child.GetComponent<UnitBaseController>().attr == attr ) {
			setVisible( child, true );
			list.Add( child );
		} else {
			setVisible( child, false );
		}
	}

	/// <summary>
	/// 表示非表示のセッターメソッド
	/// </summary>
	/// <param name="go">ソートするオブジェクト </param>
	/// <param name="visible">表示非表示 </param>
	private static void setVisible( GameObject go, bool visible )
	{
		UnitSortIndicatorModel model = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
		// With the indicator flag on, the unit object itself is toggled; otherwise the row holding
		// it is, found one level up, or two levels up under a Unit object. RenameToSort uses the
		// same branches so the renamed object matches the toggled one.
		if( model.unitSortIndicator ) {
			go.SetActive( visible );
		} else if( go.transform.parent.name == "Unit" ) {
			// ユニット情報が表示されるパターン
			go.transform.parent.parent.gameObject.SetActive( visible );
		} else {
			go.transform.parent.gameObject.SetActive( visible );
		}
	}
	
	/// <summary>
	/// 昇順・降順でソートされたListを返す
	/// </summary>
	/// <param name="listToSort">ソートするリスト</param>
	/// <param name="order">昇降順</param>
	private static void SortByOrder( List<GameObject> listToSort, int order )
	{
		//降順のもの
		OrderSortAlgorithm( listToSort, order );
		
		// The list is always sorted ascending first and odd codes then reverse it, e.g. rarities
		// 5, 3, 4 sort to 3, 4, 5 and become 5, 4, 3.
		switch( order ) {
		case 1:
		case 3:
		case 5:
		case 7:
		case 9:
		case 11:
		case 13:
		case 15:
			listToSort.Reverse();
			break;
		default:
			//昇順のもの
			break;
		}
		RenameToSort( listToSort );
	}

	/// <summary>
	/// Unityはオブジェクト名で並びを決めるので、オブジェクト名を書き換える。
	/// </summary>
	/// <param name="listToSort">ソートリスト</param>
	private static void RenameToSort( List<GameObject> listToSort )
	{
		int currentIndex = 0;
		UnitSortIndicatorModel model = Singleton<DataBase>.Instance.GetModel<UnitSortIndicatorModel>();
		foreach( GameObject go in listToSort ) {
			if( model.unitSortIndicator ) {
				// The index is padded to four digits so name order follows numeric order, e.g.
				// index 7 becomes 0007_UnitBase and comes before 0012_UnitBase.
				go.name = string.Format( "{0:D4}_UnitBase", currentIndex);
			} else if( go.transform.parent.name == "Unit" ) {
				// ユニット情報が表示されるパターン
				go.transform.parent.parent.gameObject.name = string.Format( "{0:D4}_FriendInfoBase", currentIndex);
			} else {
				go.transform.parent.gameObject.name = string.Format( "{0:D4}_FriendInfoBase", currentIndex);
			}
			currentIndex++;
		}
	}
	
	/// <summary>
	/// 経過した秒数を求める。
	/// </summary>
	/// <param name="date">文字列から秒数を求める</param>
	/// <returns>経過時間（秒）</returns>
	private static int getSecondFromDate( string date )
	{
		DateTime currentTime;
		
		try {
			// The all-zero placeholder and unparsable strings, including the empty string from
			// getFriendLoginDate, count as today at 00:00:00.
			if( date == "0000-00-00 00:00:00" ) {
				currentTime = DateTime.Today;
			} else {
				currentTime = DateTime.ParseExact( date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture );
			}
		} catch( FormatException e ) {
			Debug.LogException( e );
			currentTime = DateTime.Today;
		}
		return (int)( currentTime - referenceDateTime ).TotalSeconds;
	}

	/// <summary>
	/// ソートリストで挿入ソート法を使って昇順にソートする。
	/// </summary>
	private static void OrderSortAlgorithm( List<GameObject> listToSort, int order )
	{
		//挿入ソート
		for( int i = 1; i < listToSort.Count; i++ ) {
			GameObject temp = listToSort[i];
			int j;
			// Because the shift test is >=, a row moves ahead of earlier rows with an equal key,
			// so ties come out in reverse of their incoming order; the Reverse in SortByOrder puts
			// them back for descending codes. Keys are recomputed on every comparison.
			for( j = i; j > 0 && getDataToCompare( listToSort[j-1], order ) >= getDataToCompare( temp, order ); j-- ) {
				listToSort[j] = listToSort[j-1];
			}
			listToSort[j] = temp;
		}
	}

	/// <summary>
	/// ソートリストでソートオーダーに基づくデータを返す。
	/// </summary>
	/// <returns>ソートデータを返す</returns>
	private static int getDataToCompare( GameObject go, int order )
	{
		// Each key has an odd code for descending and the next even code for ascending; unknown
		// codes give 0 for every row.
		switch( order ) {
		case 1:
		case 2:
			return getSecondFromDate( go.GetComponent<UnitBaseController>().createDate );
		case 3:
		case 4:
			return go.GetComponent<UnitBaseController>().RareDegree ;
		case 5:
		case 6:
			return go.GetComponent<UnitBaseController>().Level;
		case 7:
		case 8:
			return go.GetComponent<UnitBaseController>().Cost;
		case 9:
		case 10:
			return go.GetComponent<UnitBaseController>().Hp;
		case 11:
		case 12:
			return go.GetComponent<UnitBaseController>().Atk;
		case 13:
		case 14:
			return go.GetComponent<UnitBaseController>().Def;
		case 15:
		case 16:
			return getSecondFromDate( getFriendLoginDate( go ) );
		default:
			Debug.LogWarning( "getDataToCompare : " + order + " unknown order" );
			break;
		}
		return 0;
	}
	
	/// <summary>
	/// フレンドログイン日付を取得します
	/// </summary>
	/// <returns>フレンドログイン日付</returns>
	/// <param name="go">Go.</param>
	private static string getFriendLoginDate( GameObject go )
	{
		// go sits under a Unit object inside the row, so its grandparent is the row that carries
		// the friend controller.
		GameObject friendInfo = go.transform.parent.parent.gameObject;
		
		FriendListBaseController friendListBaseController = friendInfo.GetComponent<FriendListBaseController>();
		if( friendListBaseController != null ) {
			return friendListBaseController.FriendData.userData.updateDate;
		}
		
		FriendSearchResultBaseController friendSearchResultBaseController = friendInfo.GetComponent<FriendSearchResultBaseController>();
		if( friendSearchResultBaseController != null ) {
			return friendSearchResultBaseController.FriendData.userData.updateDate;
		}
		
		// When neither controller is found, the empty string fails to parse later and the row gets
		// today's key.
		return string.Empty;
	}
}
