/*
 * Drives the screen where a player enters a migration ID and a numeric password to pull existing
 * data onto this device. Start checks the two labels and opens a shared ConfirmWindow in one of
 * two modes: InfoPopup for a message, or OptionPopup for an OK/Cancel question. OK posts the ID
 * and password to the migration endpoint, and OnReceiveMigrationResult reports the outcome in
 * InfoPopup. On success it sets IsAfterMigration, so closing the message logs out, logs in again
 * and returns to the login page. While a popup is open the NGUI camera only takes input from the
 * popup layer and the footer menu sits on the default layer; closing restores both.
 */
using UnityEngine;
using System;

public class MenuMigrationEnterPageController : UIControllerBase
{
    /// <summary>
    /// Static, so every instance shares it and MenuMigrationPublicationPageController reads it too;
    /// when true, Awake shows ReturnButton and hides PubPageButton.
    /// </summary>
    public static bool IS_FROM_TOP_PAGE = true;

    public GameObject PubPageButton;
    public GameObject StartButton;
    public GameObject ReturnButton;
    public GameObject ConfirmWindow;
    public GameObject OKButton;
    public GameObject CancelButton;
    public GameObject OptionPopup;
    public GameObject InfoPopup;
    public GameObject FinishInfoButton;
    public UILabel OptionPopupTitleLabel;
    public UILabel InfoHint;
    public UILabel InfoTitleLabel;
    public UILabel OptionPopupHintLabel;
    public UILabel InputIDLabel;
    public UILabel InputPWLabel;
    public Camera NGUICamera;
    public GameObject PopupWindow;

    /// <summary>
    /// 引き継ぎ後のフラグ
    /// </summary>
    private bool IsAfterMigration;

    /// <summary>
    /// Awakes this instance.
    /// </summary>
    void Awake()
    {
        // Handlers are bound by their method names as strings, so each string here must match a
        // public method below; a button left unassigned is skipped.
        if (PubPageButton != null)
        {
            RegistUIButton(PubPageButton, "OnPubPageButtonClicked");
        }
        if (StartButton != null)
        {
            RegistUIButton(StartButton, "OnStartButtonClicked");
        }
        if (OKButton != null)
        {
            RegistUIButton(OKButton, "OnOKButtonClicked");
        }
        if (ReturnButton != null)
        {
            RegistUIButton(ReturnButton, "OnReturnButtonClicked");
        }
        if (CancelButton != null)
        {
            RegistUIButton(CancelButton, "OnCancelButtonClicked");
        }
        if(FinishInfoButton != null)
        {
            RegistUIButton(FinishInfoButton, "OnFinishInfoButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
        }
        if (IS_FROM_TOP_PAGE)
        {
            ReturnButton.SetActive(true);
            PubPageButton.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // This runs on every activation of the object, not only the first, because Unity calls
        // OnEnable each time it is enabled.
        SetAtlasTexture();
    }

    /// <summary>
    /// Called when [pub page button clicked].
    /// </summary>
    public void OnPubPageButtonClicked()
    {
        // Leaves for the publication page, handing PageSwitchManager a fresh
        // MenuMigrationPublicationPretask each time.
        Singleton<PageSwitchManager>.Instance.SwitchPage(
            "menu_migration_publication_page",
            PageSwitchManager.Effect.Loading,
            PageSwitchManager.LoadType.Clean,
            new MenuMigrationPublicationPretask(),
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
            new LoginPagePretask(true),
            null);
    }

    /// <summary>
    /// Called when [OK button clicked].
    /// </summary>
    public void OnOKButtonClicked()
    {
        // The question window is closed before the request goes out, so the result callback can
        // reopen ConfirmWindow in InfoPopup mode.
        ConfirmWindow.SetActive(false);
        // The label texts are sent as they stand; they passed the checks in OnStartButtonClicked
        // when the question was opened.
        MigrationReq req = new MigrationReq(InputIDLabel.text, InputPWLabel.text);
        // The reply type is EmptyRes, so the only result is its header, which
        // OnReceiveMigrationResult checks.
        MsgPackDataAPI api = MsgPackDataAPI.CreatePostConnection<MigrationReq, EmptyRes>("/migration/exec/", req, OnReceiveMigrationResult);
        Singleton<BasicConnectionUtility>.Instance.StartConnection(api, null, PageSwitchManager.Effect.None);
        if (NGUICamera != null)
        {
            // 1 << layer makes a mask with only that layer's bit set, e.g. layer 8 gives 256; this
            // gives input back to the Default layer while the request runs.
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    /// <summary>
    /// Called when [cancel button clicked].
    /// </summary>
    public void OnCancelButtonClicked()
    {
        // Closes without sending anything; the ID and password labels keep their text.
        if (ConfirmWindow != null)
        {
            ConfirmWindow.SetActive(false);
        }
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    public void OnFinishInfoButtonClicked()
    {
        // The window is closed in every case; the re-login below only follows a successful
        // migration.
        CloseInfoPopupWindow();
        if (IsAfterMigration)
        {
            // The flag is cleared before re-login, so closing a later message does not log out
            // again.
            IsAfterMigration = false;
            Singleton<LoginManager>.Instance.Logout();
            // The callback is added before ReLogin is called, so OnFinishLogin is in place when
            // login finishes.
            Singleton<LoginManager>.Instance.AddLoginOnFinishCallBack(OnFinishLogin);
            Singleton<LoginManager>.Instance.ReLogin();
        }
    }

    void OnFinishLogin()
    {
        // Receive events are reset before the switch, and the login page is then loaded with
        // LoginPagePretask(true), as the return button does.
        Singleton<ConnectionTaskManager>.Instance.ResetReceiveEvent();
        Singleton<PageSwitchManager>.Instance.SwitchPage(
            "login_page",
            PageSwitchManager.Effect.Loading,
            PageSwitchManager.LoadType.Clean,
            new LoginPagePretask(true),
            null);
    }

    private void CloseInfoPopupWindow()
    {
        // Nothing is reset, input mask and footer included, unless all three windows are assigned.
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

    void OnReceiveMigrationResult(EmptyRes res)
    {
        // Both branches open InfoPopup and lock input to the popup layer; only success sets
        // IsAfterMigration, so only success leads to re-login when the message is closed.
        if (res.header.IsSuccess())
        {
            ConfirmWindow.SetActive(true);
            InfoPopup.SetActive(true);
            OptionPopup.SetActive(false);
            InfoTitleLabel.text = "引き継ぎ完了";
            InfoHint.text = string.Format("データ引き継ぎが完了しました。{0}タイトル画面へ戻ります。", Environment.NewLine);
            IsAfterMigration = true;
            if (NGUICamera != null)
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            }
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        }
        else
        {
            // On failure the server message goes through UILabelUtility.ReplaceNewLine with "nl",
            // and InfoTitleLabel is not set here, so it keeps its earlier text.
            Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
            ConfirmWindow.SetActive(true);
            InfoPopup.SetActive(true);
            OptionPopup.SetActive(false);
            InfoHint.text = UILabelUtility.ReplaceNewLine(res.header.errorMessage, "nl");
            if (NGUICamera != null)
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            }
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        }
    }

    /// <summary>
    /// Called when [start button clicked].
    /// </summary>
    public void OnStartButtonClicked()
    {
        string inputid = InputIDLabel.text;
        string inputpw = InputPWLabel.text;
        int result;
        // The password only has to parse as an Int32 and the ID only has to be non-empty: "0042"
        // passes, while "12a" or an empty password fails. No request is sent here.
        if (!Int32.TryParse(inputpw, out result) || string.IsNullOrEmpty(inputid))
        {
            ConfirmWindow.SetActive(true);
            InfoPopup.SetActive(true);
            OptionPopup.SetActive(false);
            InfoHint.text = string.Format("入力したIDまたはパスワードが{0}間違っています。", Environment.NewLine);

            if (NGUICamera != null)
            {
                NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            }
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        }
        else
        {
            // A valid pair only opens the OK/Cancel question; OnOKButtonClicked reads the labels
            // again when OK is pressed.
            ConfirmWindow.SetActive(true);
            InfoPopup.SetActive(false);
            OptionPopup.SetActive(true);
            OptionPopupTitleLabel.text = "引き継ぎ確認";
            OptionPopupHintLabel.text = string.Format("データを引き継いでもよろしいですか？");
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP;
            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
        }
    }

}
