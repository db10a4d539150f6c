/*
 * Filters and orders the player's unit list held in UnitListModel, working on model data rather
 * than scene objects. SortUnits marks each unit visible or hidden with isFliterType, sorts the
 * same array in place with sortUnitList and stores the model back through SetModel. Filter codes 0
 * to 9 and order codes 0 to 14 follow the same numbering as UIFriendSortUtility. Here, though,
 * every non-date order breaks ties on unitDataId.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// ユニット一覧をソートするユーティリティクラス
/// </summary>
public class UIUnitSortUtility
{
	private static readonly DateTime UNIX_EPOCH = new DateTime(1970,1,1,0,0,0,0);

	/// <summary>
	/// ユニットの一覧をソートする
	/// </summary>
	/// <param name="type">ソートタイプ</param>
	/// <param name="order">昇順降順</param>
	public static void SortUnits( int type, int order )
	{
		UnitListModel unitListModel =
			Singleton<DataBase>.Instance.GetModel<UnitListModel>();
			UnitSimpleModel[] unitList = unitListModel.unitList;
		foreach( UnitSimpleModel unit in unitList ) {
			// Non-matching units stay in the array with isVisible false, so they are sorted along
			// with the visible ones.
			unit.isVisible = isFliterType( unit.unitMst, type );
		}
		sortUnitList( unitList, order );
		// The model is written back after sorting, so the stored list carries both the new flags
		// and the new order.
		Singleton<DataBase>.Instance.SetModel<UnitListModel>( unitListModel );
	}

	/// <summary>
	/// 指定された種別でフィルタされる対象であるかを返す
	/// </summary>
	/// <param name="unit">対象のユニットデータ</param>
	/// <param name="type">フィルタ種別</param>
	/// <returns>フィルタ対象ならtrue、対象外ならfalse</returns>
	private static bool isFliterType( UnitMstModel unit, int type )
	{
		UnitBaseController.UnitAttribute[] targetAttributes;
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

		// Unknown filter codes hide the unit.
		default:
			Debug.LogWarning( "unsupported filter type " + type );
			return false;
		}

		// Each attribute code accepts two attributes; e.g. code 6 with attribute Zero matches at
		// index 1, while -1 from Array.IndexOf means no match.
		return 0 <= Array.IndexOf( targetAttributes, (UnitBaseController.UnitAttribute)unit.attribute );
	}

	/// <summary>
	/// 指定されたキーでリストをソートする
	/// </summary>
	/// <param name="list">ソート対象のユニットリスト</param>
	/// <param name="order">ソートキーとして使用する列挙値</param>
	private static void sortUnitList( UnitSimpleModel[] list, int order )
	{
		// Code 0 returns at once, and codes outside 0 to 14 match no case, so both leave the array
		// in its current order.
		switch( order ) {
		// 作成順       昇順
		case 0: return;
		// 入手順       降順
		case 1:
			// Acquisition order compares createDate turned into seconds; the two date cases use no
			// tie-break.
			Array.Sort( list, ( a, b ) =>
				getSecondFromDate( b.createDate ) -
				getSecondFromDate( a.createDate ) );
			break;
		// 入手順       昇順
		case 2:
			Array.Sort( list, ( a, b ) =>
				getSecondFromDate( a.createDate ) -
				getSecondFromDate( b.createDate ) );
			break;
		// レアリティ   降順
		case 3:
			// Ties on the main key fall back to b.unitDataId - a.unitDataId, so the higher id
			// comes first; e.g. two rarity-4 units with ids 10 and 12 list 12 before 10.
			// Array.Sort does not keep the incoming order of equal elements, so this gives ties a
			// fixed order.
			Array.Sort( list, ( a, b ) =>
				b.unitMst.rarity != a.unitMst.rarity ?
				b.unitMst.rarity - a.unitMst.rarity : b.unitDataId - a.unitDataId );
			break;
		// レアリティ   昇順
		case 4:
			// Only the main key flips for ascending; the id tie-break still puts the higher id
			// first.
			Array.Sort( list, ( a, b ) =>
				a.unitMst.rarity != b.unitMst.rarity ?
				a.unitMst.rarity - b.unitMst.rarity : b.unitDataId - a.unitDataId );
			break;
		// レベル       降順
		case 5:
			Array.Sort( list, ( a, b ) =>
				b.unitLevel != a.unitLevel ?
				b.unitLevel - a.unitLevel : b.unitDataId - a.unitDataId );
			break;
		// レベル       昇順
		case 6:
			Array.Sort( list, ( a, b ) =>
				a.unitLevel != b.unitLevel ?
				a.unitLevel - b.unitLevel : b.unitDataId - a.unitDataId );
			break;
		// デッキコスト 降順
		case 7:
			Array.Sort( list, ( a, b ) =>
				b.unitMst.deckCost != a.unitMst.deckCost ?
				b.unitMst.deckCost - a.unitMst.deckCost : b.unitDataId - a.unitDataId );
			break;
		// デッキコスト 昇順
		case 8:
			Array.Sort( list, ( a, b ) =>
				a.unitMst.deckCost != b.unitMst.deckCost ?
				a.unitMst.deckCost - b.unitMst.deckCost : b.unitDataId - a.unitDataId );
			break;
		// 体力         降順
		case 9:
			Array.Sort( list, ( a, b ) =>
				b.hp != a.hp ?
				b.hp - a.hp : b.unitDataId - a.unitDataId );
			break;
		// 体力         昇順
		case 10:
			Array.Sort( list, ( a, b ) =>
				a.hp != b.hp ?
				a.hp - b.hp : b.unitDataId - a.unitDataId );
			break;
		// 物理攻撃力   降順
		case 11:
			Array.Sort( list, ( a, b ) =>
				b.attack != a.attack ?
				b.attack - a.attack : b.unitDataId - a.unitDataId );
			break;
		// 物理攻撃力   昇順
		case 12:
			Array.Sort( list, ( a, b ) =>
				a.attack != b.attack ?
				a.attack - b.attack : b.unitDataId - a.unitDataId );
			break;
		// 物理防御力   降順
		case 13:
			Array.Sort( list, ( a, b ) =>
				b.defense != a.defense ?
				b.defense - a.defense : b.unitDataId - a.unitDataId );
			break;
		// 物理防御力   昇順
		case 14:
			Array.Sort( list, ( a, b ) =>
				a.defense != b.defense ?
				a.defense - b.defense : b.unitDataId - a.unitDataId );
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
			// The all-zero placeholder and any string that fails the exact yyyy-MM-dd HH:mm:ss
			// parse count as today at 00:00:00; e.g. 1970-01-01 00:01:00 gives 60.
			if( date == "0000-00-00 00:00:00" ) {
				return (int)(DateTime.Today - UNIX_EPOCH).TotalSeconds;
			} else {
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
