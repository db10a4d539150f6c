/*
 * Static state shared by the unit list screens. Mode picks the per-mode settings, each returned
 * through a switch property. Every add, remove or clear on SelectList reruns reCalcUnionValues,
 * with SelectedModel as the base unit, to fill the four preview values that UnitCounter and
 * UnitListConfirmPopup read. The SelectedModel setter keeps the previous model in
 * BeforeSelectedModel.
 */
using System.Collections.Generic;
using UnityEngine;
using Extensions.Asserts;

public class  UnitListProperties {
  // リストモード設定
  public enum UnitListMode {
    View,
    SummonResult,
    Sell,
    UnionBaseSelect,
    UnionMaterialSelect,
  }
  /// <summary>
  /// Until it is set, Mode holds the first enum value, View.
  /// </summary>
  public static UnitListMode Mode;
  // 統合設定
  public static int maybeGetUnionPoint = 0;
  public static double skillUpParcent = 0;
  public static int limitBreakNum = 0;
  public static int consumePt = 0;
  // 販売・統合共通 
  public static List<UnitSimpleModel> SelectList = new List<UnitSimpleModel>();
  // ユニットのプレハブ
  public static GameObject UnitBase;
  // 統合実行フラグ 
  public static bool DoUnion = false;
  // アテンションメッセージ 
  public static string noticeIncludeHighRareUnit = "統合するユニットに★4以上のユニットが含まれております\n本当に統合しますか?";
  public static string noticeIncludeExtendedUnit = "統合済みのユニットが統合素材ユニットに含まれております\n本当に統合しますか?";
  public static string noticeIncludeHighRareAndExtendedUnit = "★4以上のユニットと統合済みのユニットが統合素材ユニットに含まれております\n本当に統合しますか?";
  // 一つ前の画面で表示していたモデル
  public static UnitSimpleModel BeforeSelectedModel;
  // 現在表示しているモデル
  private static UnitSimpleModel selectedModel;

  
  public static UnitSimpleModel SelectedModel {
    get {
      return selectedModel;
    }
    set {
      // Assigning the same model twice makes BeforeSelectedModel equal to the current model.
      BeforeSelectedModel = selectedModel;
      selectedModel = value;
    }
  }
  
  public static void addSelectList(UnitSimpleModel model) {
    SelectList.Add(model);
    reCalcUnionValues();
  }

  public static void removeSelectList(UnitSimpleModel model) {
    // Removes the first matching entry; if there is none, the list is unchanged, but the values
    // are still recalculated.
    SelectList.Remove(model);
    reCalcUnionValues();
  }

  public static void clearSelectList() {
    SelectList.Clear();
    reCalcUnionValues();
  }
  
  private static void reCalcUnionValues() {
    // ベースユニットが選択されたら統合するたびに実行される

    if (selectedModel == null) return; // サーバから取得できていない時は何もしない

    maybeGetUnionPoint = 0;
    skillUpParcent = 0;
    limitBreakNum = 0;
    consumePt = 0;
    
    // Each material adds union exp multiplied by its limit break level plus 1, so a unit at level
    // 2 with a rarity exp of 100 adds 300. A material with the base's unitUniqueId adds one limit
    // break only while the base level plus the gain stays below 4, so a base at 3 with two such
    // materials gains just 1.
    for (int i = 0; i < SelectList.Count; i++) {
      UnitSimpleModel targetUnit = SelectList[i];
      int targetCurrentLimitBreakLevel = targetUnit.limitBreakLevel + 1;

      // 獲得予定統合経験値
      maybeGetUnionPoint += UnitUnionMstModel.getUnionExp(targetUnit.unitMst.rarity) * targetCurrentLimitBreakLevel;

      // 熟練度上昇割合
      if (SelectedModel.unitMst.battleType == targetUnit.unitMst.battleType) {
        // 同一バトルタイプ(アタッカー/バランサー/ディフェンサー/サポーター)の場合
        double upParcent = UnitUnionMstModel.getUnionSkillUpProbability(targetUnit.unitMst.rarity);
        // Only materials of the base's battleType add skill-up rate. The rarity rate is multiplied
        // by the same limit break factor and by a rate taken from the base's two skill levels.
        upParcent *= targetCurrentLimitBreakLevel;
        upParcent *= UnitUnionMstModel.getLvAverageProficiencySubtractionRate(selectedModel.unitSuperSkillLevel, selectedModel.unitEsotericSkillLevel);
        skillUpParcent += upParcent;
      }

      // 限界突破は重複しても最大4までしか増加しない、同一IDユニットがひとつでも入っている場合は限界突破を増加
      if ((SelectedModel.unitMst.unitUniqueId == targetUnit.unitMst.unitUniqueId) &&
          (SelectedModel.limitBreakLevel + limitBreakNum < 4)) limitBreakNum++;
    }
    
    // 消費強化Pt
    consumePt = SelectedModel.unitMst.rarity * SelectList.Count;
    // Cost is base rarity × number of materials, scaled by the factor and truncated; for example,
    // rarity 5, 3 materials and a factor of 1.5 give 15 and then 22.
    consumePt = (int)(consumePt * UnitUnionMstModel.UnionConsumeGrowthPtFactor);
  }

  /// <summary>
  /// Only SummonResult skips loading unit data.
  /// </summary>
  public static bool NeedUnitData {
    get {
      switch (Mode) {
      case UnitListMode.SummonResult:
        return false;
      default:
        return true;
      }
    }
  }

  public static bool NeedUnionMst {
    get {
      switch (Mode) {
      case UnitListMode.UnionBaseSelect:
      case UnitListMode.UnionMaterialSelect:
        return true;
      default:
        return false;
      }
    }
  }
  
  public static string ListTitle {
    get {
      switch (Mode) {
      case UnitListMode.UnionBaseSelect:
        return "ユニット統合";
      case UnitListMode.UnionMaterialSelect:
        return "ユニット統合";
      default:
        return string.Empty;
      }
    }
  }

  public static string ListSubTitle {
    get {
      switch (Mode) {
      case UnitListMode.UnionBaseSelect:
        return "統合するベースユニットを選択します";
      case UnitListMode.UnionMaterialSelect:
        return "統合する素材ユニットを選択します";
      default:
        return string.Empty;
      }
    }
  }

  /// <summary>
  /// Material selection uses its own grid region, and every other mode shares the default.
  /// </summary>
  public static Vector4 GridRange {
    get {
      switch (Mode) {
      case UnitListMode.UnionMaterialSelect:
        return new Vector4(400, 15, 800, 400);
      default:
        return new Vector4(0, -54, 2000, 530);
      }
    }
  }

  public static bool UnitCounterUseAdditional {
    get {
      switch (Mode) {
      case UnitListMode.Sell:
        return true;
      default:
        return false;
      }
    }
  }

  /// <summary>
  /// Modes without a counter report 0 as the maximum.
  /// </summary>
  public static int UnitCounterMaxCount {
    get {
      switch (Mode) {
      case UnitListMode.Sell:
        return 10;
      case UnitListMode.UnionMaterialSelect:
        return 5;
      default:
        return 0;
      }
    }
  }

  /// <summary>
  /// These four entries line up with LblTitle; the third is the slot that ResetLabels formats as a
  /// percentage.
  /// </summary>
  public static string[] UnitCounterTitles {
    get {
      switch (Mode) {
      case UnitListMode.UnionMaterialSelect:
        return new string[] { "入手統合経験値", "消費強化Pt", "熟練度上昇割合", "限界突破" };
      default:
        return new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
      }
    }
  }

  /// <summary>
  /// The counter appears only in material selection, while the detail popup and long press appear
  /// only in base selection.
  /// </summary>
  public static bool UnitCounterEnabled {
    get {
      switch (Mode) {
      case UnitListMode.UnionMaterialSelect:
        return true;
      default:
        return false;
      }
    }
  }

  public static bool UnitDetailPopupEnabled {
    get {
      switch (Mode) {
      case UnitListMode.UnionBaseSelect:
        return true;
      default:
        return false;
      }
    }
  }

  public static bool UnitLongPressEnabled {
    get {
      switch (Mode) {
      case UnitListMode.UnionBaseSelect:
        return true;
      default:
        return false;
      }
    }
  }

  public static string UnitCounterButtonTitle {
    get {
      switch (Mode) {
      case UnitListMode.UnionMaterialSelect:
        return "選択";
      default:
        return string.Empty;
      }
    }
  }

  /// <summary>
  /// There are eight captions; index 2 is the attack caption that UnitDetail can replace.
  /// </summary>
  public static string[] UnitDetailPopupLabelTexts {
    get {
      switch (Mode) {
      case UnitListMode.UnionBaseSelect:
        return new string[] { "統合Lv限界", "HP統合Lv", "攻撃統合Lv", "防御統合Lv", "統合経験値", "限界突破", "奥義熟練度", "必殺奥義熟練度" };
      default:
        return new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
      }
    }
  }

  /// <summary>
  /// The order matches the captions. Each extend level is multiplied by its growupValue, so
  /// extendHpLv 3 with an hp of 10 reads "Lv 3 [e8d003](+30)[-]".
  /// </summary>
  public static string[] getUnitDetailPopupValues(UnitSimpleModel unitModel) {
    switch (Mode) {
    case UnitListMode.UnionBaseSelect:
      return new string[] {
        "Lv " + unitModel.extendTotalLv + " /Lv" + UnitUnionMstModel.getLimitLevel(unitModel.unitMst.rarity),
        "Lv " + unitModel.extendHpLv + " [e8d003](+" + unitModel.extendHpLv * UnitUnionMstModel.Get().growupValue.hp + ")[-]",
        "Lv " + unitModel.extendAttackLv + " [e8d003](+" + unitModel.extendAttackLv * UnitUnionMstModel.Get().growupValue.attack + ")[-]",
        "Lv " + unitModel.extendDefenseLv + " [e8d003](+" + unitModel.extendDefenseLv * UnitUnionMstModel.Get().growupValue.defense + ")[-]",
        unitModel.extendPoint.ToString(),
        unitModel.limitBreakLevel + " / 4",
        unitModel.unitEsotericSkillLevel + " / 10",
        unitModel.unitSuperSkillLevel + " / 10"
      };
    default:
      return new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
    }
  }

  /// <summary>
  /// Both union modes show union-related properties on each icon, and the other modes show the
  /// regular stats.
  /// </summary>
  public static UnitBaseController.ShowPropertyType[] LocalShowTypeArray {
    get {
      switch (Mode) {
      case UnitListMode.UnionBaseSelect:
      case UnitListMode.UnionMaterialSelect:
        return new UnitBaseController.ShowPropertyType[] {
          UnitBaseController.ShowPropertyType.ExtendPt
          , UnitBaseController.ShowPropertyType.UnionLv
          , UnitBaseController.ShowPropertyType.SpecialLv
          , UnitBaseController.ShowPropertyType.EsotericLv
          , UnitBaseController.ShowPropertyType.Lv
          , UnitBaseController.ShowPropertyType.Name
        };
      default:
        return new UnitBaseController.ShowPropertyType[] {
          UnitBaseController.ShowPropertyType.Lv
          , UnitBaseController.ShowPropertyType.Cost
          , UnitBaseController.ShowPropertyType.Hp
          , UnitBaseController.ShowPropertyType.Atk
          , UnitBaseController.ShowPropertyType.Def
          , UnitBaseController.ShowPropertyType.JobName
          , UnitBaseController.ShowPropertyType.TeamName
          , UnitBaseController.ShowPropertyType.Limitbreak
          , UnitBaseController.ShowPropertyType.Name
        };
      }
    }
  }
}
