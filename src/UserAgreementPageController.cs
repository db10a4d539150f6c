/*
 * Drives the user agreement page: two buttons open one confirmation window in an accept form or a
 * refuse form, and confirming acceptance saves a PlayerPrefs flag and switches to the login page.
 * While the window is open, the NGUI camera takes events only from the 2dPOPUP layer and the
 * footer menu is moved to the default layer. Every close path restores the Default mask and the
 * footer layer. A separate detail button opens a webview with the service rules, masks camera
 * events and restores them in the webview's close callback.
 */
using UnityEngine;

public class UserAgreementPageController : UIControllerBase
{
    public UICamera NGUICamera;

    public NetUIController NetUICon;

    // ボタン
    public GameObject AgreementDetailButton;    // 利用規約確認ボタン
    public GameObject AcceptButton;             // 同意するボタン
    public GameObject RefuseButton;             // 同意しないボタン

    // 利用規約確認ウィンドウ
    public GameObject AgreementWindow;      // ポップアップのルート
    public GameObject PopupYesButton;       // 利用規約に同意する
    public GameObject PopupNoButton;        // 利用規約に同意しない
    public GameObject PopupReturnButton;    // 戻る
    // ラベル       (確認ポップ表示用)
    public GameObject AcceptLabel;           // 同意するラベル
    public GameObject RefuseLabel;           // 同意しないラベル

    void Awake()
    {
        // ボタンイベント登録
        if (AgreementDetailButton != null)
        {
            RegistUIButton(AgreementDetailButton, "OnAgreementDetailButtonClicked");
        }
        if (AcceptButton != null)
        {
            RegistUIButton(AcceptButton, "OnAcceptButtonClicked");
        }
        if (RefuseButton != null)
        {
            RegistUIButton(RefuseButton, "OnRefuseButtonClicked");
        }
        if (PopupYesButton != null)
        {
            RegistUIButton(PopupYesButton, "OnPopupYesButtonClicked");
        }
        if (PopupNoButton != null)
        {
            RegistUIButton(PopupNoButton, "OnPopupNoButtonClicked");
        }
        if (PopupReturnButton != null)
        {
            RegistUIButton(PopupReturnButton, "OnPopupReturnButtonClicked");
        }
    }

    // Use this for initialization
    void Start()
    {
        // The inspector reference takes priority; otherwise the first NetUIController found in the
        // scene is used, and if none exists the detail button does nothing.
        if (NetUICon == null)
        {
            NetUICon = GameObject.FindObjectOfType<NetUIController>();
        }
        // Fonts are applied from the parent object down, so this component must sit under a parent
        // or transform.parent is null and Start throws.
        GameObject ContentObj = this.transform.parent.gameObject;
        SetFont(ContentObj.gameObject);
    }

    // 同意するボタン
    public void OnAcceptButtonClicked()
    {
        // The accept form shows Yes and No and hides Return; the refuse form below is the reverse,
        // so after refusing the user can only go back.
        PopupYesButton.SetActive(true);
        PopupNoButton.SetActive(true);
        PopupReturnButton.SetActive(false);
        AcceptLabel.SetActive(true);
        RefuseLabel.SetActive(false);
        AgreementWindow.SetActive(true);
        
        if (NGUICamera != null)
        {
            // Shifting 1 by the layer index builds a one-bit mask, so only objects on 2dPOPUP
            // receive clicks and the page behind the window is blocked.
            NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    // 同意しないボタン
    public void OnRefuseButtonClicked()
    {
        PopupYesButton.SetActive(false);
        PopupNoButton.SetActive(false);
        PopupReturnButton.SetActive(true);
        AcceptLabel.SetActive(false);
        RefuseLabel.SetActive(true);
        AgreementWindow.SetActive(true);

        if (NGUICamera != null)
        {
            NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    // 戻るボタン
    public void OnPopupReturnButtonClicked()
    {
        // Return and No both close the window the same way and save nothing, so the user stays on
        // this page.
        AgreementWindow.SetActive(false);

        if (NGUICamera != null)
        {
            NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    // 利用規約に同意しませんボタン
    public void OnPopupNoButtonClicked()
    {
        AgreementWindow.SetActive(false);

        if (NGUICamera != null)
        {
            NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

    }

    // 利用規約に同意しますボタン
    public void OnPopupYesButtonClicked()
    {
        // 利用規約に同意ボタン→普通にログイン画面に遷移する
        PlayerPrefs.SetInt("UserAgreement", 1);
        // Save writes the flag to disk at once instead of waiting for a normal quit.
        PlayerPrefs.Save();

        AgreementWindow.SetActive(false);

        if (NGUICamera != null)
        {
            NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

        // 画面遷移
        Singleton<PageSwitchManager>.Instance.SwitchPage("login_page", PageSwitchManager.Effect.Loading, 
            PageSwitchManager.LoadType.Normal, new LoginPagePretask(true), null);
    }

    // 利用規約確認ボタン
    public void OnAgreementDetailButtonClicked()
    {
        // Both references are required; if either is missing, the click is ignored.
        if (NetUICon != null && NGUICamera != null)
        {
            // Webviewウィンドウを作成・表示
            GameObject webviewObj = NetUICon.SetNetUIActive(NetUIController.NetUIType.Webview_Type, true);

            // コントローラー取得
            WebviewUIController webviewUIController = webviewObj.GetComponent<WebviewUIController>();
            webviewUIController.SetFrameActive(true);

            // The page camera and the footer camera are both masked to Config.LAYER_NONE here, and
            // CloseCallback is where they are restored.
            NGUICamera.eventReceiverMask = 1 << Config.LAYER_NONE;
            FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_NONE);    // フッター

            FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);

            // The callback undoes the masks set above and also hides the confirmation window if it
            // was open, so the user returns to the plain page.
            webviewUIController.CloseCallback = () =>
            {
                // コールバック
                NGUICamera.eventReceiverMask = 1 << Config.LAYER_DEFAULT;
                FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU);    // フッター

                FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);

                // 利用規約表示中だった場合非表示
                if (AgreementWindow.activeSelf)
                {
                    AgreementWindow.SetActive(false);
                }
            };

            webviewUIController.LabelTitle.text = WebviewConfig.MENU_SERVICE_RULE_TEXT;
            WebviewLoader webViewLoader = webviewUIController.GetComponent<WebviewLoader>();
            webViewLoader.SetMargins(12, 68, 18, 20);
            WebviewLoader.LoadURL(WebviewConfig.URL_MENU_SERVICE_RULE);
        }
    }
}
