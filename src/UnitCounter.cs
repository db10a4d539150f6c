/*
 * Drives the counter panel on the unit list. It shows how many units are selected against a
 * maximum that depends on the mode, the projected union numbers, and the limit-break star sprites,
 * and it enables or disables the OK button. OnEnable sets the labels and the maximum for the
 * current UnitListProperties.Mode and resets the stars. Init stores the click callback and the
 * titles. UpdateCount is called after the selection changes: it reads SelectList and the values
 * that UnitListProperties recalculated, then redraws.
 */
using System;
using UnityEngine;
using Extensions.Asserts;

public class UnitCounter : MonoBehaviour {
  // 販売ボタン
  public GameObject ButtonOk;
  // 現在のユニット数 
  public UILabel LblUnitCnt;
  // ボタンの名前
  public UIGradientLabel LblButton;
  // 項目名
  public UILabel[] LblTitle;
  // 現在の値
  public UILabel[] LblCurrentPt;
  // 増加値
  public UILabel[] LblAdditional;
  // 増加値に付ける「+」
  public UILabel[] LblPlus;
  // 限界突破数
  public UISprite[] SprLimits;
  /// <summary>
  /// The button sprite and label are tinted with this color when disabled, and reset to white when
  /// enabled.
  /// </summary>
  public Color disableColor = new Color(0.25F, 0.25F, 0.25F, 1.0F);
  // 配列内容 
  private int[] currentPt;
  private int[] additional;
  private string[] title;
  // 現在のユニット数
  private int unitCnt;
  // 上限のユニット数
  private int maxCnt;
  // 現在の限界突破数
  private int unitLimitCnt;
  // ボタン入力処理 
  private Action onOkButtonClicked = null;

  /// <summary>
  /// Runs on every activation, so Mode must already be set before the panel is shown; maxCnt is
  /// read only here and feeds the count label.
  /// </summary>
  private void OnEnable() {

    // リストモードごとの設定 
    foreach (UILabel label in LblAdditional) {
      label.enabled = UnitListProperties.UnitCounterUseAdditional;
    }
    foreach (UILabel label in LblPlus) {
      label.enabled = UnitListProperties.UnitCounterUseAdditional;
    }
    LblButton.text = UnitListProperties.UnitCounterButtonTitle;
    maxCnt = UnitListProperties.UnitCounterMaxCount;

    setButtonEnabled(false);
    // Stars are cleared first, so they stay hidden when no base model is selected.
    UnitLimitCount = 0;
    if (UnitListProperties.SelectedModel != null) {
      UnitLimitCount = UnitListProperties.SelectedModel.limitBreakLevel;
    }
  }

  /// <summary>
  /// Turning off the BoxCollider is what stops NGUI clicks; the child UISprite is optional, but
  /// ButtonOk must have a BoxCollider.
  /// </summary>
  private void setButtonEnabled(bool buttonEnabled) {
    var color = Color.white;
    if (!buttonEnabled) color = disableColor;
    var tmpUiSprite = ButtonOk.GetComponentInChildren<UISprite>();
    if (tmpUiSprite) {
      tmpUiSprite.color = color;
    }
    ButtonOk.GetComponent<BoxCollider>().enabled = buttonEnabled;
    LblButton.color = color;
  }

  // 初期化
  public void Init(Action _onOkButtonClicked) {
    // リストモード設定
    onOkButtonClicked = _onOkButtonClicked;
    Title = UnitListProperties.UnitCounterTitles;
    ResetLabels();
    UnitCount = 0;
    setButtonEnabled(false);
  }

  // 販売ボタンが押されたときの処理 
  public void OnOkButtonClicked() {
    // The callback is called without a null check, so Init must run before the button can be
    // pressed.
    onOkButtonClicked();
  }

  // 初期化関数 
  private void ResetLabels() {
    for (int i = 0; i < LblCurrentPt.Length; i++) {
      // Slot 2 holds the skill-up rate (the third title), so it reads as a percentage.
      if (i == 2) {
        LblCurrentPt[i].text = "0%";
      } else {
        LblCurrentPt[i].text = "0";
      }
    }
  }

  // カウント更新 
  public void UpdateCount() {
    UnitCount = UnitListProperties.SelectList.Count;
    // This is a hex color for an NGUI [rrggbb]…[-] tag; it turns red when the user cannot afford
    // consumePt.
    var color = "ffffff";
    if (UnitCount == 0) {
      setButtonEnabled(false);
    } else if (Singleton<DataBase>.Instance.GetModel<UserDataModel>().unitGrowthPoint < UnitListProperties.consumePt) {
      setButtonEnabled(false);
      color = "ff0000";
    } else {
      setButtonEnabled(true);
    }
    ResetLabels();
    LblCurrentPt[0].text = UnitListProperties.maybeGetUnionPoint.ToString();
    LblCurrentPt[1].text = string.Format("[" + color + "]{0}[-]", UnitListProperties.consumePt);
    LblCurrentPt[2].text = string.Format("{0}%", UnitListProperties.skillUpParcent);
    // The stars show the base unit's current limit break plus the projected gain, and the setter
    // clamps the total; SelectedModel must be non-null here.
    UnitLimitCount = UnitListProperties.SelectedModel.limitBreakLevel + UnitListProperties.limitBreakNum;
  }

  // Title
  public string[] Title {
    set {
      title = value;
      for (int i = 0; i < LblTitle.Length; i++) {
        // The value must have at least LblTitle.Length entries; UnitCounterTitles supplies four.
        LblTitle[i].text = title[i];
      }
    }
  }

  // additional
  public int[] Additional {
    get {
      if (additional == null) additional = new int[3];
      return additional;
    }
    set {
      if (additional == null) additional = new int[3];
      additional = value;
      for (int i = 0; i < LblAdditional.Length; i++) {
        LblAdditional[i].text = additional[i].ToString();
      }
    }
  }

  // ユニット数
  public int UnitCount {
    get { return unitCnt; }
    set {
      unitCnt = value;
      // For example, 3 selected with a maximum of 5 gives "[ffcc00]3[-]/5", with the count shown
      // in gold.
      LblUnitCnt.text = "[ffcc00]" + unitCnt + "[-]/" + maxCnt;
    }
  }

  public int UnitLimitCount {
    get { return unitLimitCnt; }
    set {
      // The count is clamped to the number of sprites, so 6 with four sprites shows 4. All sprites
      // are hidden first, then the first value of them are shown, so zero or a negative value
      // shows none.
      if (value > SprLimits.Length) value = SprLimits.Length;
      for (int i = 1; i <= SprLimits.Length; i++) {
        SprLimits[i - 1].enabled = false;
      }
      for (int i = 1; i <= value; i++) {
        SprLimits[i - 1].enabled = true;
      }
      unitLimitCnt = value;
    }
  }
}
