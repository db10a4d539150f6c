/*
 * Filters and orders friend entries by their leader unit, working on FriendDataModel arrays rather
 * than scene objects. SortFriends works on the FriendListModel's own array: it marks each leader
 * unit visible or hidden instead of dropping it, then sorts that array in place. SortAndFilter
 * copies only the matching entries into a new array and sorts the copy. Both use isFilterType for
 * the type code (0 to 9) and sort for the order code (0 to 14), and date keys go through
 * getSecondFromDate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// フレンド一覧をソートするユーティリティクラス
/// </summary>
public class UIFriendSortUtility
{
	/// <summary>
	/// Reference point for getSecondFromDate; DateTime subtraction ignores Kind, so parsed strings
	/// are measured with no time-zone conversion.
	/// </summary>
	private static readonly DateTime UNIX_EPOCH = new DateTime(1970,1,1,0,0,0,0);

	/// <summary>
	/// フレンドの一覧をソートする
	/// </summary>
	/// <param name="type">ソートタイプ</param>
	/// <param name="order">昇順降順</param>
	public static void SortFriends( int type, int order )
	{
		FriendListModel friendListModel =
			Singleton<DataBase>.Instance.GetModel<FriendListModel>();
		// This is the model's own array, so Array.Sort reorders it in place, and hidden entries
		// keep a sorted slot too.
		FriendDataModel[] friendList = friendListModel.friendList;
		foreach( FriendDataModel friend in friendList ) {
			friend.leaderUnitData.isVisible = isFilterType( friend.leaderUnitData.unitMst, type );
		}
		sort( friendList, order );
	}

	/// <summary>
	/// リスト内のユニットをソート済みの物に置き換える
	/// </summary>
	/// <param name="friends">ソート対象のリスト</param>
	/// <param name="type">ソートタイプ</param>
	/// <param name="order">昇順降順</param>
	public static FriendDataModel[] SortAndFilter( FriendDataModel[] friends,
		int type, int order )
	{
		// The filtered copy is sorted, not friends, so the caller's array keeps its order and its
		// visibility flags are not touched.
		List<FriendDataModel> friendList = new List<FriendDataModel>();
		foreach( FriendDataModel friend in friends ) {
			if( isFilterType( friend.leaderUnitData.unitMst, type ) ) {
				friendList.Add( friend );
			}
		}
		FriendDataModel[] sorted = friendList.ToArray();
		sort( sorted, order );
		return sorted;
	}

	/// <summary>
	/// 指定された種別でフィルタされる対象であるかを返す
	/// </summary>
	/// <param name="unit">対象のユニットデータ</param>
	/// <param name="type">フィルタ種別</param>
	/// <returns>フィルタ対象ならtrue、対象外ならfalse</returns>
	private static bool isFilterType( UnitMstModel unit, int type )
	{
		UnitBaseController.UnitAttribute[] targetAttributes;
		// Codes 1 to 4 compare one battle type, and codes 5 to 9 each accept a pair of attributes.
		switch( type ) {
		case 0:
			return true; // すべて

		// 戦闘種別
		case 1:
			return (int)UnitBaseController.BattleType.Near == unit.battleType;
		case 2:
			return (int)UnitBaseController.BattleType.Far == unit.battleType;
		case 3:
			return (int)UnitBaseController.BattleType.Magic == unit.battleType;
		case 4:
			return (int)UnitBaseController.BattleType.Recovery == unit.battleType;

		// 属性種別
		case 5:
			targetAttributes = new UnitBaseController.UnitAttribute[] {
				UnitBaseController.UnitAttribute.Fire,
				UnitBaseController.UnitAttribute.Flame };
			break;
		case 6:
			targetAttributes = new UnitBaseController.UnitAttribute[] {
				UnitBaseController.UnitAttribute.Water,
				UnitBaseController.UnitAttribute.Zero };
			break;
		case 7:
			targetAttributes = new UnitBaseController.UnitAttribute[] {
				UnitBaseController.UnitAttribute.Wind,
				UnitBaseController.UnitAttribute.Storm };
			break;
		case 8:
			targetAttributes = new UnitBaseController.UnitAttribute[] {
				UnitBaseController.UnitAttribute.Light,
				UnitBaseController.UnitAttribute.Sky };
			break;
		case 9:
			targetAttributes = new UnitBaseController.UnitAttribute[] {
				UnitBaseController.UnitAttribute.Dark,
				UnitBaseController.UnitAttribute.Hell };
			break;

		// Unknown codes hide the entry rather than show it.
		default:
			Debug.LogWarning( "unsupported filter type " + type );
			return false;
		}

		// Array.IndexOf gives -1 when the attribute is absent, so this is a membership test; e.g.
		// code 5 with attribute Flame finds index 1 and returns true.
		return 0 <= Array.IndexOf( targetAttributes, (UnitBaseController.UnitAttribute)unit.attribute );
	}

	/// <summary>
	/// 指定されたキーでリストをソートする
	/// </summary>
	/// <param name="list">ソート対象のユニットリスト</param>
	/// <param name="order">ソートキーとして使用する列挙値</param>
	private static void sort( FriendDataModel[] list, int order )
	{
		// Each comparer subtracts one key from the other: b minus a sorts descending, e.g.
		// rarities 3 and 5 give 5 - 3 = 2, putting the 5 first, while a minus b sorts ascending.
		// Code 0 keeps the incoming order.
		switch( order ) {
		// 作成順       昇順
		case 0: break;
		// 登録日       降順
		case 1:
			// Registration keys come from userData.updateDate turned into seconds, so dates
			// compare by time rather than as text.
			Array.Sort( list, ( a, b ) =>
				getSecondFromDate( b.userData.updateDate ) -
				getSecondFromDate( a.userData.updateDate ) );
			break;
		// 登録日       昇順
		case 2:
			Array.Sort( list, ( a, b ) =>
				getSecondFromDate( a.userData.updateDate ) -
				getSecondFromDate( b.userData.updateDate ) );
			break;
		// レアリティ   降順
		case 3:
			Array.Sort( list, ( a, b ) =>
				b.leaderUnitData.unitMst.rarity -
				a.leaderUnitData.unitMst.rarity );
			break;
		// レアリティ 昇順
		case 4:
			Array.Sort( list, ( a, b ) =>
				a.leaderUnitData.unitMst.rarity -
				b.leaderUnitData.unitMst.rarity );
			break;
		// レベル       降順
		case 5:
			Array.Sort( list, ( a, b ) =>
				b.leaderUnitData.unitLevel -
				a.leaderUnitData.unitLevel );
			break;
		// レベル       昇順
		case 6:
			Array.Sort( list, ( a, b ) =>
				a.leaderUnitData.unitLevel -
				b.leaderUnitData.unitLevel );
			break;
		// デッキコスト 降順
		case 7:
			Array.Sort( list, ( a, b ) =>
				b.leaderUnitData.unitMst.deckCost -
				a.leaderUnitData.unitMst.deckCost );
			break;
		// デッキコスト 昇順
		case 8:
			Array.Sort( list, ( a, b ) =>
				a.leaderUnitData.unitMst.deckCost -
				b.leaderUnitData.unitMst.deckCost );
			break;
		// 体力         降順
		case 9:
			Array.Sort( list, ( a, b ) =>
				b.leaderUnitData.hp -
				a.leaderUnitData.hp );
			break;
		// 体力         昇順
		case 10:
			Array.Sort( list, ( a, b ) =>
				a.leaderUnitData.hp -
				b.leaderUnitData.hp );
			break;
		// 物理攻撃力   降順
		case 11:
			Array.Sort( list, ( a, b ) =>
				b.leaderUnitData.attack -
				a.leaderUnitData.attack );
			break;
		// 物理攻撃力   昇順
		case 12:
			Array.Sort( list, ( a, b ) =>
				a.leaderUnitData.attack -
				b.leaderUnitData.attack );
			break;
		// 物理防御力   降順
		case 13:
			Array.Sort( list, ( a, b ) =>
				b.leaderUnitData.defense -
				a.leaderUnitData.defense );
			break;
		// 物理防御力   昇順
		case 14:
			Array.Sort( list, ( a, b ) =>
				a.leaderUnitData.defense -
				b.leaderUnitData.defense );
			break;
		// Unknown order codes log and leave the array in its current order.
		default:
			Debug.LogWarning( "illegal sort key " + order );
			break;
		}
	}

	/// <summary>
	/// 文字列から1970/1/1 00:00:00からの経過時間を計算して返す
	/// </summary>
	/// <param name="date">変換する文字列</param>
	/// <returns>経過時間(秒)</returns>
	private static int getSecondFromDate( string date )
	{
		try {
			// This all-zero placeholder, and any string that fails to parse, counts as today at
			// 00:00:00.
			if( date == "0000-00-00 00:00:00" ) {
				return (int)(DateTime.Today - UNIX_EPOCH).TotalSeconds;
			} else {
				// The string must match yyyy-MM-dd HH:mm:ss exactly; e.g. 1970-01-02 00:00:00
				// gives 86400, and the int cast keeps whole seconds.
				return (int)(DateTime.ParseExact( date, "yyyy-MM-dd HH:mm:ss",
					CultureInfo.InvariantCulture ) - UNIX_EPOCH).TotalSeconds;
			}
		}
		catch( FormatException e ) {
			Debug.LogException( e );
			return (int)(DateTime.Today - UNIX_EPOCH).TotalSeconds;
		}
	}
}
