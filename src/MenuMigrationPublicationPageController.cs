/*
 * Drives the screen where a player sets a numeric migration password and then gets, copies or
 * resets a migration ID. OnEnable reads MigrationInfoModel from DataBase and shows either the
 * password window or the ID window, graying out ID reset when the model has both a log ID and a
 * data ID. The publication and reset buttons each set a flag and open an OK/Cancel question in the
 * shared ConfirmWindow. OnOKButtonClicked reads those flags to pick the set or reset request. Both
 * replies arrive in callbacks that store the returned model and refresh the windows, or show a
 * message in InfoPopup, with input locked to the popup layer while it is open.
 */
using UnityEngine;
using System;

public class MenuMigrationPublicationPageController : UIControllerBase
{
    public GameObject EnterPageButton;
    public GameObject PublicationButton;
    public GameObject ToMenuButton;
    public GameObject ReturnButton;
    public UILabel InputPWLabel;
    public UILabel InputRePWLabel;
    public UILabel IDLabel;
    public UILabel OptionPopupTitleLabel;
    public UILabel InfoHint;
    public UILabel OptionPopupHintLabel;
    public GameObject IDWindow;
    public GameObject PWWindow;
    public GameObject ConfirmWindow;
    public GameObject OKButton;
    public GameObject CancelButton;
    public GameObject OptionPopup;
    public GameObject InfoPopup;
    public GameObject FinishInfoButton;
    public GameObject IDResetButton;
    public GameObject IDCopyButton;
    public Camera NGUICamera;

    /// <summary>
    /// 引き継ぎ情報割り当て用変数
    /// </summary>
    private MigrationInfoModel MigrationInfo;

    /// <summary>
    /// リセット後のフラグ
    /// </summary>
    private bool IsAfterResetId;

    //　設定前フラグ
    private bool IsBeforeSetPW;

    // リセット前フラグ
    private bool IsBeforeResetId;

    /// <summary>
    /// Awakes this instance.
    /// </summary>
    void Awake()
    {
        // Handlers are bound by method name, so each string must match a public method below;
        // unassigned buttons are skipped.
        if (EnterPageButton != null)
        {
            RegistUIButton(EnterPageButton, "OnEnterPageButtonClicked");
        }
        if (PublicationButton != null)
        {
            RegistUIButton(PublicationButton, "OnPublicationButtonClicked");
        }
        if (ToMenuButton != null)
        {
            RegistUIButton(ToMenuButton, "OnMenuButtonClicked");
        }
        if (ReturnButton != null)
        {
            RegistUIButton(ReturnButton, "OnReturnButtonClicked");
        }
        if (OKButton != null)
        {
            RegistUIButton(OKButton, "OnOKButtonClicked");
        }
        if (CancelButton != null)
        {
            RegistUIButton(CancelButton, "OnCancelButtonClicked");
        }
        if (FinishInfoButton != null)
        {
            RegistUIButton(FinishInfoButton, "OnFinishInfoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
        }
        if (IDCopyButton != null)
        {
            RegistUIButton(IDCopyButton, "OnIDCopyButtonClicked");
        }
        if (IDResetButton != null)
        {
            RegistUIButton(IDResetButton, "OnIDResetButtonClicked");
        }
        
        // 表示ページがマイグレーションからだった場合、リタンボタンを表示のみする
        if (MenuMigrationEnterPageController.IS_FROM_TOP_PAGE)
        {
            ReturnButton.SetActive(true);
        }
    }

    private void OnEnable()
    {
        SetAtlasTexture();
        // The model is read again on every enable, and OnFinishInfoButtonClicked also calls
        // OnEnable after a reset, so this is the refresh path too. A null model leaves the windows
        // as they already are.
        MigrationInfo = Singleton<DataBase>.Instance.GetModel<MigrationInfoModel>();
        if (MigrationInfo == null)
        {
            return;
        }
        // With both IDs set, the ID is shown but reset is grayed and its collider turned off so it
        // cannot be tapped. With only the data ID set, reset is shown without being grayed here.
        // With no data ID, the password window is shown instead.
        if (!string.IsNullOrEmpty(MigrationInfo.migrationLog.migrationId) && !string.IsNullOrEmpty(MigrationInfo.migrationData.migrationId))
        {
            PWWindow.SetActive(false);
            IDWindow.SetActive(true);
            IDResetButton.SetActive(true);
            IDResetButton.collider.enabled = false;
            IDResetButton.GetComponentInChildren<UISprite>().color = Color.gray;
            IDLabel.text = MigrationInfo.migrationData.migrationId;
        }
        else if (!string.IsNullOrEmpty(MigrationInfo.migrationData.migrationId))
        {
            PWWindow.SetActive(false);
            IDWindow.SetActive(true);
            IDResetButton.SetActive(true);
            IDLabel.text = MigrationInfo.migrationData.migrationId;
        }
        else
        {
            PWWindow.SetActive(true);
            IDWindow.SetActive(false);
        }
    }

    /// <summary>
    /// Called when [enter page button clicked].
    /// </summary>
    public void OnEnterPageButtonClicked()
    {
        // Goes to the entry page with no pretask; IS_FROM_TOP_PAGE is not changed here.
        Singleton<PageSwitchManager>.Instance.SwitchPage(
            "menu_migration_enter_page",
            PageSwitchManager.Effect.Loading,
            PageSwitchManager.LoadType.Clean,
            null,
            null);
    }

    /// <summary>
    /// Called when [return button clicked].
    /// </summary>
    public void OnReturnButtonClicked()
    {
        Singleton<PageSwitchManager>.Instance.SwitchPage(
            "login_page",
            PageSwitchManager.Effect.Loading,
            PageSwitchManager.LoadType.Clean,
            null,
            null);
    }

    /// <summary>
    /// Called when [ID copy button clicked].
    /// </summary>
    public void OnIDCopyButtonClicked()
    {
        // Copies only when the ID label has text. The message shows NGUITools.clipboard, so it
        // displays what the clipboard holds after the copy, not the label text itself.
        if (IDLabel != null && !string.IsNullOrEmpty(IDLabel.text))
        {
            UIControllerUtility.CopyToClipBoard(IDLabel.text);
            if (NGUICamera != null)
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            }
            ConfirmWindow.SetActive(true);
            InfoPopup.SetActive(true);
            OptionPopup.SetActive(false);
            InfoHint.text = string.Format("引き継ぎIDをコピーしました。{0}{1}", Environment.NewLine, NGUITools.clipboard);
        }
    }

    /// <summary>
    /// Called when [ID reset button clicked].
    /// </summary>
    public void OnIDResetButtonClicked()
    {
        // Only opens the question; the reset request is sent from OnOKButtonClicked once
        // IsBeforeResetId is set.
        ConfirmWindow.SetActive(true);
        InfoPopup.SetActive(false);
        OptionPopup.SetActive(true);
        OptionPopupTitleLabel.text = "引き継ぎIDリセット";
        OptionPopupHintLabel.text = string.Format("データ引き継ぎIDをリセットしますか？{0}※データ引き継ぎIDは1日1回のみ発行できます。", Environment.NewLine);
        NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
        IsBeforeResetId = true;
    }

    /// <summary>
    /// Called when [cancel button clicked].
    /// </summary>
    public void OnCancelButtonClicked()
    {
        // Cancel only closes the window and restores input; IsBeforeSetPW and IsBeforeResetId keep
        // their values.
        if (ConfirmWindow != null)
        {
            ConfirmWindow.SetActive(false);
        }
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }
    }

    /// <summary>
    /// Called when [OK button clicked].
    /// </summary>
    public void OnOKButtonClicked()
    {
        if (ConfirmWindow != null)
        {
            ConfirmWindow.SetActive(false);
            // IsBeforeSetPW is checked first, so if both flags are true only the password request
            // is sent; each flag is cleared once its request is started.
            if (IsBeforeSetPW)
            {
                // 設定前フラグON
                // 設定APIを呼ぶ
                MigrationPasswordReq req = new MigrationPasswordReq(InputPWLabel.text);
                // The password label text goes to the set endpoint, and OnReceiveMigrationInfo
                // receives the MigrationInfoRes.
                MsgPackDataAPI api = MsgPackDataAPI.CreatePostConnection<MigrationPasswordReq, MigrationInfoRes>("/migration/set/", req, OnReceiveMigrationInfo);
                Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
                IsBeforeSetPW = false;
            }
            else if (IsBeforeResetId)
            {
                // リセット前フラグON
                // リセットAPIを呼ぶ
                MsgPackDataAPI api = MsgPackDataAPI.CreateConnection<MigrationInfoRes>("/migration/reset", OnReceiveResetMigrationInfo);
                Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
                IsBeforeResetId = false;
            }
        }
        // Input and footer are restored here before any reply arrives; a callback that opens a
        // popup locks input again.
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Called when [finish information button clicked].
    /// </summary>
    public void OnFinishInfoButtonClicked()
    {
        CloseInfoPopupWindow();
        // After a successful reset the model in DataBase has just been replaced, so OnEnable
        // rebuilds the windows from it.
        if (IsAfterResetId)
        {
            OnEnable();
            IsAfterResetId = false;
        }
    }

    /// <summary>
    /// Closes the information popup window.
    /// </summary>
    private void CloseInfoPopupWindow()
    {
        // Nothing is reset unless all three windows are assigned; input then returns to
        // Config.LAYER_DEFAULT and the footer to its own layer.
        if (ConfirmWindow != null && OptionPopup != null && InfoPopup != null)
        {
            ConfirmWindow.SetActive(false);
            OptionPopup.SetActive(true);
            InfoPopup.SetActive(false);
            if (NGUICamera != null)
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
            }
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
        }
    }

    /// <summary>
    /// Called when [publication button clicked].
    /// </summary>
    public void OnPublicationButtonClicked()
    {
        string inputpw = InputPWLabel.text;
        string inputrepw = InputRePWLabel.text;
        int result;
        // Both entries must parse as Int32 before they are compared. The comparison is on the raw
        // text, so "0012" and "12" both parse but are reported as not matching. Length is not
        // checked here.
        if (!Int32.TryParse(inputpw, out result) || !Int32.TryParse(inputrepw, out result) )
        {
            ConfirmWindow.SetActive(true);
            InfoPopup.SetActive(true);
            OptionPopup.SetActive(false);
            InfoHint.text = string.Format("パスワードは4文字の半角数字で{0}入力してください。", Environment.NewLine);
            if (NGUICamera != null)
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            }
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        }
        else if(inputpw != inputrepw)
        {
            ConfirmWindow.SetActive(true);
            InfoPopup.SetActive(true);
            OptionPopup.SetActive(false);
            InfoHint.text = "パスワードが一致しません。";
            if (NGUICamera != null)
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            }
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        }
        else
        {
            // A valid pair sets IsBeforeSetPW so that OK sends the password; nothing is sent yet.
            ConfirmWindow.SetActive(true);
            InfoPopup.SetActive(false);
            OptionPopup.SetActive(true);
            OptionPopupTitleLabel.text = "パスワード確認";
            OptionPopupHintLabel.text = "このパスワードでよろしいですか？";
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            IsBeforeSetPW = true;
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        }
    }

    void OnReceiveResetMigrationInfo(MigrationInfoRes res)
    {
        if (res.header.IsSuccess())
        {
            // The returned model replaces the stored one before IsAfterResetId is set, so the
            // OnEnable run by the finish button sees the new IDs.
            Singleton<DataBase>.Instance.SetModel<MigrationInfoModel>(res.migrationInfo);

            ConfirmWindow.SetActive(true);
            InfoPopup.SetActive(true);
            OptionPopup.SetActive(false);
            InfoHint.text = "IDをリセットされました。";
            if (NGUICamera != null)
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            }
            IsAfterResetId = true;
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        }
        else
        {
            // On failure the server message is shown unchanged, and IsAfterResetId stays false, so
            // closing the message does not refresh the windows.
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
            ConfirmWindow.SetActive(true);
            InfoPopup.SetActive(true);
            OptionPopup.SetActive(false);
            InfoHint.text = res.header.errorMessage;
            if (NGUICamera != null)
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            }
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        }
    }

    void OnReceiveMigrationInfo(MigrationInfoRes res)
    {
        if (res.header.IsSuccess())
        {
            // A successful reply with an empty log ID is treated like a bad password: the format
            // message is shown and the model is not stored.
            if (string.IsNullOrEmpty(res.migrationInfo.migrationLog.migrationId))
            {
                ConfirmWindow.SetActive(true);
                InfoPopup.SetActive(true);
                OptionPopup.SetActive(false);
                InfoHint.text = "パスワードは4文字の半角数字で入力してください。";
                if (NGUICamera != null)
                {
                    NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
                }
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
            }
            else
            {
                // Otherwise the model is stored and the ID window shown directly, with reset
                // grayed and its collider off, the same look OnEnable gives when both IDs are set.
                Singleton<DataBase>.Instance.SetModel<MigrationInfoModel>(res.migrationInfo);
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
                PWWindow.SetActive(false);
                IDWindow.SetActive(true);
                IDLabel.text = res.migrationInfo.migrationData.migrationId;
                IDResetButton.SetActive(true);
                IDResetButton.collider.enabled = false;
                IDResetButton.GetComponentInChildren<UISprite>().color = Color.gray;
                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
            }
        }
        else
        {
            // A failed set request is only logged; OnOKButtonClicked has already closed
            // ConfirmWindow, so no message appears.
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
        }
    }
}
