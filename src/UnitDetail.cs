/*
 * Fills the unit detail popup. Init stores the return callback and writes the header captions for
 * the current mode, and setParameter writes the chosen unit's name and stat strings. The mode's
 * arrays must have at least as many entries as the label arrays.
 */
using System;
using UnityEngine;
using Extensions.Asserts;

public class UnitDetail : MonoBehaviour {
  // 戻るボタン
  public GameObject ReturnButton;
  // ユニット名
  public UILabel TitleUnitName;
  // ユニットのステータス
  public UILabel[] HeaderLabels;
  public UILabel[] ParamLabels;

  // ボタン入力処理
  private Action onReturnButtonAction = null;
  
  public void Init(Action onReturnButtonActionEvent) {
    // リストモード設定
    onReturnButtonAction = onReturnButtonActionEvent;
    
    // ヘッダー
    for (int i = 0; i < HeaderLabels.Length; i++) {
      // Outside UnionBaseSelect, every caption is an empty string.
      HeaderLabels[i].text = UnitListProperties.UnitDetailPopupLabelTexts[i];
    }
  }
  
  // 選択されたユニットに値を書き込む
  public void setParameter(UnitSimpleModel unitModel, bool overwriteAttackHeaderLabels = false) {
    // ユニット名
    TitleUnitName.text = unitModel.unitMst.name;

    // ステータス
    string[] statValues = UnitListProperties.getUnitDetailPopupValues(unitModel);
    for (int i = 0; i < ParamLabels.Length; i++) {
      ParamLabels[i].text = statValues[i];
    }

    // Optionally replaces the third caption by battle type, so Recovery units get the recovery
    // caption instead of the attack one.
    if (overwriteAttackHeaderLabels) {
      if (unitModel.unitMst.battleType == (int)UnitBaseController.BattleType.Recovery) {
        HeaderLabels[2].text = "回復統合Lv";
      } else {
        HeaderLabels[2].text = "攻撃統合Lv";
      }
    }
  }

}
