/*
 * Confirmation popup for a union. Init stores the callbacks, places an icon for each selected
 * material unit into the slots of PopupGrid, and writes the summary of the projected values. On
 * OK, the selection is checked for high-rarity or already-extended units. If any are found, a
 * second popup of this same class is shown with a warning, and its OK continues the union while
 * its cancel only hides it. Otherwise the code goes straight to the union page. Cancel hides the
 * popup and returns input to the default layer.
 */
using System;
using UnityEngine;
using Extensions.Asserts;

public class UnitListConfirmPopup : MonoBehaviour {
  /// <summary>
  /// On cancel, the UICamera on this object has its event mask restored.
  /// </summary>
  public GameObject NGUICamera;
  // OKボタン
  public GameObject ButtonOk;
  // キャンセルボタン
  public GameObject ButtonCancel;

  // アテンションポップアップ
  public GameObject AttentionButtonOk;
  // アテンションポップアップ
  public GameObject AttentionButtonCancel;

  // ユニット表示グリッド
  public GameObject PopupGrid;
  // アテンションポップアップ
  public GameObject AttentionPopup;
  // 確認タイトル
  public UILabel Title;
  // 説明
  public UILabel Explain;
  // ヒント
  public UILabel Hint;
  // 増加値
  public UILabel Values;

  // ボタン入力処理
  private Action onOkButtonAction = null;
  private Action onCancelButtonAction = null;

  
  public void Init(Action onOkButtonActionEvent = null, Action onCancelButtonActionEvent = null) {
    // リストモード設定
    onOkButtonAction = onOkButtonActionEvent;
    onCancelButtonAction = onCancelButtonActionEvent;

    // プレハブ生成
    refreshUnitsInConfirmWindow();
  }
  
  public void setParameter(UnitSimpleModel unitModel) {
  }

  // OKボタン
  public void OnOkButtonClicked() {
    // The callback runs before the checks, so it fires even when the attention popup then
    // interrupts.
    if (onOkButtonAction != null) onOkButtonAction();

    bool isIncludeHighRarity = false;
    bool isIncludeUnitExtended = false;
    foreach (var selectUnit in UnitListProperties.SelectList) {
      // Rarity 4 or above sets the high-rarity flag, and any nonzero extend level sets the
      // extended flag.
      if (selectUnit.unitMst.rarity >= 4) isIncludeHighRarity = true;
      if (selectUnit.extendHpLv > 0 || selectUnit.extendAttackLv > 0 || selectUnit.extendDefenseLv > 0) isIncludeUnitExtended = true;
    }

    if (isIncludeHighRarity || isIncludeUnitExtended) {
      // AttentionPopup must carry a UnitListConfirmPopup; only its Values label is written.
      var confirm = AttentionPopup.GetComponent<UnitListConfirmPopup>();
      // When both flags are set, the combined notice takes priority over the two single notices.
      if (isIncludeHighRarity && isIncludeUnitExtended) {
        confirm.Values.text = UnitListProperties.noticeIncludeHighRareAndExtendedUnit;
      } else if (isIncludeHighRarity) {
        confirm.Values.text = UnitListProperties.noticeIncludeHighRareUnit;
      } else {
        confirm.Values.text = UnitListProperties.noticeIncludeExtendedUnit;
      }
      AttentionPopup.SetActive(true);
    } else {
      switchPageToUnionPage();
      FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }
  }

  // キャンセルボタン
  public void OnCancelButtonClicked() {
    if (onCancelButtonAction != null) onCancelButtonAction();
    gameObject.SetActive(false);
    // 1 << layer builds a one-layer bitmask, so only objects on the default layer receive input
    // again.
    NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
    FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
  }

  // アテンンポップアップ OKボタン
  public void OnAttentionOkClicked() {
    AttentionPopup.SetActive(false);
    switchPageToUnionPage();
    FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
  }

  // アテンションポップアップ Cancelボタン
  public void OnAttentionCancelClicked() {
    AttentionPopup.SetActive(false);
  }

  private void switchPageToUnionPage() {
    // Sets the static DoUnion flag, then loads unit_union_page with a loading effect and a Clean
    // load.
    UnitListProperties.DoUnion = true;
    Singleton<PageSwitchManager>.Instance.SwitchPage("unit_union_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new UnitUnionPagePretask(), null);
  }

  private void refreshUnitsInConfirmWindow() {
    // 一旦子要素を削除する
    foreach (Transform item in PopupGrid.transform) {
      foreach (Transform child in item) {
        GameObject.Destroy(child.gameObject);
      }
    }
    // 子要素を生成して場所を調整する
    for (int index = 0; index < UnitListProperties.SelectList.Count; index++) {
      // PopupGrid needs at least SelectList.Count slots; material mode limits the selection to 5.
      Transform trans = PopupGrid.transform.GetChild(index);
      GameObject item = NGUITools.AddChild(trans.gameObject, UnitListProperties.UnitBase);
      GameObjectUtility.SetLayerRecursively(item, Config.LAYER_2DPOPUP);
      GameObjectUtility.Reset(item);
      // Icons go on the popup layer with their colliders off, so they display but do not take
      // taps.
      item.collider.enabled = false;
      UnitBaseController controller = item.GetComponent<UnitBaseController>();
      controller.UnitModel = UnitListProperties.SelectList[index];
      controller.Init();
      item.SetActive(true);
    }

    // The two formats differ only in that the value after the limit break is highlighted green
    // when a limit break is gained.
    string explanationAndHint = (UnitListProperties.limitBreakNum > 0) ?
      "入手統合経験値[0b7a02]{0}[-]　熟練度上昇割合[0b7a02]{1}[-]%\n" +
      "消費強化Pt[9f0101]{2}[-]　限界突破数{3}/4→[0b7a02]{4}[-]/4\n" :
      "入手統合経験値[0b7a02]{0}[-]　熟練度上昇割合[0b7a02]{1}[-]%\n" +
      "消費強化Pt[9f0101]{2}[-]　限界突破数{3}/4→{4}/4\n";

    // For example, a base at limit break 1 with limitBreakNum 2 reads "1/4→3/4".
    Values.text = string.Format(explanationAndHint,
      UnitListProperties.maybeGetUnionPoint,
      UnitListProperties.skillUpParcent,
      UnitListProperties.consumePt,
      UnitListProperties.SelectedModel.limitBreakLevel,
      UnitListProperties.SelectedModel.limitBreakLevel + UnitListProperties.limitBreakNum);

  }

}
