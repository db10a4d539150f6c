/*
 * Fills and lays out the error popup each time it is enabled. ErrorNo selects the title, the
 * message text and which buttons are shown, and a non-empty CustomMessage replaces the message.
 * Callers therefore set ErrorNo, ErrorMessage and CustomMessage before activating the object, and
 * OnDisable clears them again. Button handlers either set the public IsRetry, IsCancel or
 * IsRelogin flags, quit the application, open a mail link, or run the one-shot return callbacks
 * registered through SetOnReturn. For the two login error codes they instead tear down pages and
 * tasks and log in again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class NetUIErrorController : UIControllerBase
{
    public GameObject CenterReturnButton;    //「戻る」
    public GameObject CenterContactButton;     //「お問い合わせ」

    public GameObject RightReloginButton;   //「ログイン」
    public GameObject RightReturnTitleButton;   //「戻る」
    public GameObject RightAppQuitButton;     //「戻る」

    public GameObject LeftRetryButton;  //「再送」
    public GameObject LeftReloginButton;    //「ログインを試す」

    public GameObject Background;   //背景は黒
    public GameObject CancelButton;    //キャンセルボタン
    public UILabel TitleLabel;
    public GameObject CenterContactLabel;   //お問い合わせ表記
    public UILabel MessageLabel;
    public Camera Cam;

    //「戻る」ボタンにコールバックを加えるためのEvent
    private event System.Action onCenterReturnButtonClicked;

    public bool IsRetry = false;
    public bool IsCancel = false;
    public bool IsRelogin = false;
    /// <summary>
    /// Compared against the ERROR_ constants below. A value matching none of them gets the same
    /// buttons and message as ERROR_DEFAULT, but a different title.
    /// </summary>
    public int ErrorNo { set; get; }
    public string ErrorMessage { set; get; }
    /// <summary>
    /// When it is non-null and non-empty, it replaces whatever getMessage built, for every ErrorNo.
    /// </summary>
    public string CustomMessage { set; get; }

    //UILabelの担当部分
    HashSet<Component> errorUIFontList = new HashSet<Component>();              //同じコンポーネントは二度と加えない

    public const int ERROR_DEFAULT = 0;          // default, every time return to title
    public const int ERROR_RETRY = 100;          // return back to race, rarity, quest select page
    public const int ERROR_PERMANENT_FREEZE = 241;      //永久利用停止(frozen)
    public const int ERROR_TEMPORARY_FREEZE = 242;      //期限付き利用停止(freeze)
    public const int ERROR_SURVEY_FREEZE = 243;     //調査中
    public const int ERROR_API_STATUS = 30000;  // exception
    public const int ERROR_LOGIN_FAILURE = 100001;   // login failure
    public const int ERROR_LOGIN_ERROR = 999999; //通信エラー再試行してもダメな時

    void Awake()
    {
        if( CenterReturnButton != null)
        {
            RegistUIButton( CenterReturnButton, "OnCenterReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if( LeftRetryButton != null) {
            RegistUIButton( LeftRetryButton, "OnRetryButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if( CancelButton != null) {
            RegistUIButton( CancelButton, "OnCancelButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if( RightReloginButton != null) {
            RegistUIButton( RightReloginButton, "OnReloginButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if( CenterContactButton != null) {
            RegistUIButton( CenterContactButton, "OnContactButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if( RightAppQuitButton != null) {
            RegistUIButton( RightAppQuitButton, "OnAppQuitButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        if( LeftReloginButton != null) {
            RegistUIButton( LeftReloginButton, "OnReloginButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
        // RightReturnTitleButton shares OnReloginButtonClicked with both relogin buttons, so for
        // the login error codes it reruns login, and for other codes it sets IsRelogin.
        if( RightReturnTitleButton != null) {
            RegistUIButton( RightReturnTitleButton, "OnReloginButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }

        // Labels are gathered once in Awake, inactive children included, so setFontPosition can
        // reposition them on each enable. The HashSet keeps a component returned by both queries
        // from being handled twice.
        UILabel[] labels = (UILabel[])gameObject.GetComponentsInChildren<UILabel>(true);   //子供で
        foreach (UILabel label in labels) {
            errorUIFontList.Add(label);
        }
        UIGradientLabel[] gradientLabels = (UIGradientLabel[])gameObject.GetComponentsInChildren<UIGradientLabel>(true);  //子供で
        foreach (UIGradientLabel gradientLabel in gradientLabels) {
            errorUIFontList.Add(gradientLabel);
        }
        
    }



    #region UIcontroll
    /// <summary>
    /// Everything here reads the current ErrorNo and messages, so they must be assigned before the
    /// object becomes active; values set afterwards appear only on the next enable.
    /// </summary>
    void OnEnable() {
        setFontPosition();

        TitleLabel.text = getTitle();
        MessageLabel.text = getMessage();

        ShowCenterObject();
        CheckCameraClearFlag();

        //イベントスキップを無効にする
        UICustomButtonMessage.noMessage = false;

    }

    void OnDisable()
    {
        // Resetting to ERROR_DEFAULT means an enable without a new ErrorNo shows the
        // communication-error popup with the relogin and return-title buttons.
        ErrorNo = 0;
        ErrorMessage = string.Empty;
        CustomMessage = string.Empty;
    }

    //「戻る」ボタン
    public void OnCenterReturnButtonClicked()
    {
        //コールバックを加えるためのEvent
        if (onCenterReturnButtonClicked != null) { 
            // Subscribers run once and are then dropped, so each SetOnReturn registration fires at
            // most one time through this button.
            onCenterReturnButtonClicked();
            onCenterReturnButtonClicked = null;
        }
    }

    //「再試行」ボタン
    public void OnRetryButtonClicked()
    {
        IsRetry = true;
    }

    //キャンセルボタン
    public void OnCancelButtonClicked()
    {
        IsCancel = true;
    }

    //「回復を試行」ボタン
    //ログインやり直し。gameをリセットしてログイン画面に来る
    public void OnReloginButtonClicked()
    {
        //ログイン失敗とログインエラーはタスク残っているままログインするのでここでエラーページを消して、PageスイッチマネージャとPageLoaderのアクティブページ消して、コネクションタスクもクリアした後に 
        if(ErrorNo == ERROR_LOGIN_ERROR || ErrorNo == ERROR_LOGIN_FAILURE) {
            // Here the return callbacks run but are not cleared, unlike in
            // OnCenterReturnButtonClicked.
            if (onCenterReturnButtonClicked != null) {
                onCenterReturnButtonClicked();
            }
            
            Singleton<PageSwitchManager>.Instance.ErrorUI.SetActive(false);
            Singleton<PageSwitchManager>.Instance.StopLoadPage();
            Singleton<PageLoader>.Instance.DestroyPageAll();
            Singleton<ConnectionTaskManager>.Instance.FinishAllTask();
            Singleton<LoginManager>.Instance.Logout();
            // OnFinishLogin is registered on LoginManager before ReLogin is called; it then resets
            // receive events and switches to the login page.
            Singleton<LoginManager>.Instance.AddLoginOnFinishCallBack(OnFinishLogin);
            Singleton<LoginManager>.Instance.ReLogin();
            
            
        } else {
            // For every other code the button only raises IsRelogin and leaves the popup visible.
            IsRelogin = true;
        }
    }

    public void OnAppQuitButtonClicked()
    {
        Application.Quit();
    }

    /// camera記録
    public void CheckCameraClearFlag() {
        // Cam is switched to a solid black clear only when no other camera in the scene clears
        // with Skybox or Color, that is, when nothing else fills a background behind the popup;
        // otherwise Cam is left unchanged.
        Camera[] cameras = GameObject.FindObjectsOfType<Camera>();
        foreach( Camera cam in cameras) {
            if(cam != Cam) {
                if(cam.clearFlags == CameraClearFlags.Skybox || cam.clearFlags == CameraClearFlags.Color) {
                    return;
                }
            }
        }
        Cam.clearFlags = CameraClearFlags.Color;
        Cam.backgroundColor = Color.black;
    }

    /// <summary>
    /// 遷移先ボタンの分類分け
    /// </summary>
    public void ShowCenterObject()
    {
        //全部false
        CenterReturnButton.SetActive(false);
        // All buttons and the background are hidden first, so buttons from a previous ErrorNo
        // never remain; CenterReturnButton is hidden the same way just above.
        CenterContactButton.SetActive(false);
        RightReloginButton.SetActive(false);
        RightReturnTitleButton.SetActive(false);
        RightAppQuitButton.SetActive(false);
        LeftRetryButton.SetActive(false);
        LeftReloginButton.SetActive(false);
        Background.SetActive(false);


        // For example, 100 shows retry and return-title, 241 to 243 show only the contact button
        // over the background, 100001 and 999999 show relogin and quit, and 30000 shows the centre
        // return button over the background. RightReloginButton and CenterContactLabel are never
        // turned on here.
        switch (ErrorNo) {
            case ERROR_DEFAULT:
                LeftReloginButton.SetActive(true);
                RightReturnTitleButton.SetActive(true);
                break;

            case ERROR_RETRY:
                LeftRetryButton.SetActive(true);
                RightReturnTitleButton.SetActive(true);
                break;

            case ERROR_PERMANENT_FREEZE:
            case ERROR_TEMPORARY_FREEZE:
            case ERROR_SURVEY_FREEZE:

                CenterContactButton.SetActive(true);
                Background.SetActive(true);
                break;
            case ERROR_LOGIN_FAILURE:
            case ERROR_LOGIN_ERROR:
                LeftReloginButton.SetActive(true);
                RightAppQuitButton.SetActive(true);
                break;
            case ERROR_API_STATUS:
                CenterReturnButton.SetActive(true);
                Background.SetActive(true);
                break;
            default:
                LeftReloginButton.SetActive(true);
                RightReturnTitleButton.SetActive(true);
                break;
        }

    }

    //エラータイトル分類分け
    public string getTitle() {
        string title = string.Empty;
        // ERROR_RETRY has no case of its own and takes the default title.
        switch(ErrorNo) {
            case ERROR_DEFAULT:
            case ERROR_LOGIN_ERROR:
                title = "通信エラー";
                break;

            case ERROR_PERMANENT_FREEZE:
            case ERROR_TEMPORARY_FREEZE:
            case ERROR_SURVEY_FREEZE:
                
                title = "ログインエラー";
                break;

            case ERROR_LOGIN_FAILURE:
                title = "エラー";
                break;
            
            case ERROR_API_STATUS:
            default:  //default
                title = "エラー";
                break;
        }

        return title;
    }
    
    //エラーメッセージ分類分け
    public string getMessage() {
        string strMessage = string.Empty;
        // ERROR_RETRY also falls to the default text, which puts ErrorMessage on its own final
        // line; when ErrorMessage is empty, this leaves a trailing line break.
        switch(ErrorNo) {
            case ERROR_DEFAULT:
            case ERROR_LOGIN_ERROR: //一応置いとくけどカスタムメッセージがあるはず
                strMessage = string.Format("通信エラーが発生しました。{0}電波のよい所でもう一度お試しください。{0}{1}", Environment.NewLine, ErrorMessage);
                break;

            case ERROR_PERMANENT_FREEZE:
                strMessage = string.Format("不正行為が確認された為、あなたのアカウントは停止されました。{0}このゲームにはログインできません。", Environment.NewLine);
                break;

            case ERROR_TEMPORARY_FREEZE:
                strMessage = string.Format("不正行為が確認された為、あなたのアカウントは一時停止されました。{0}このゲームにはログインできません。", Environment.NewLine);
                break;

            case ERROR_SURVEY_FREEZE:
                strMessage = string.Format("ご迷惑をおかけしております。{0}障害が発生したため、現在本アカウントでログインすることが出来ません。", Environment.NewLine);
                break;

            case ERROR_LOGIN_FAILURE:
                strMessage = string.Format("ユーザー情報が見つかりません。{0}再度ログインしてください。", Environment.NewLine);
                break;

            case ERROR_API_STATUS:
                // API status errors show ErrorMessage alone, so an empty ErrorMessage gives an
                // empty body unless CustomMessage is set.
                strMessage = ErrorMessage;
                break;

            default:  //default
                strMessage = string.Format("通信エラーが発生しました。{0}電波のよい所でもう一度お試しください。{0}{1}", Environment.NewLine, ErrorMessage);
                break;
        }

        if( CustomMessage != null && !CustomMessage.Equals(string.Empty) ) {
            strMessage = CustomMessage;
        }
        
        
        return strMessage;
    }

    private void OnFinishLogin() {
        // Runs only through the callback registered in OnReloginButtonClicked, after which the
        // login page is loaded in main_scene behind the Loading effect.
        Singleton<ConnectionTaskManager>.Instance.ResetReceiveEvent();
        Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene", "login_page", PageSwitchManager.Effect.Loading,
            new LoginPagePretask(true)
        );
    }

    //お問い合わせボタン
    public void OnContactButtonClicked() {
        // The subject is URL-escaped because it goes into the query string of a mailto URI; the
        // recipient is fixed.
        var title = WWW.EscapeURL("クロスサマナーお問い合わせ");
        var mailto = string.Format("mailto:{0}?subject={1}", "support@mail.example", title);
        Application.OpenURL(mailto);
    }

    //コールバックを加える
    public void SetOnReturn(System.Action onReturn) {
        // Uses +=, so repeated calls stack handlers, and all of them run together on the next
        // return click; ResetReturn drops them without running any.
        onCenterReturnButtonClicked += onReturn;
    }

    public void ResetReturn() {
        onCenterReturnButtonClicked = null;
    }

    //担当部分
    void setFontPosition() {
        //UILabelとUIGradientLabelの振り分け
        if (errorUIFontList.Count > 0) {
            // Positions are set absolutely, not as offsets, so repeated enables do not drift:
            // UILabel y becomes 0 for a bitmap font and -5 for a dynamic one, and UIGradientLabel
            // y becomes 2 or -5. Assigning a Vector2 to localPosition also sets z to 0.
            foreach (Component label in errorUIFontList) {
                Vector2 FontPosition;
                
                // Exact type checks, so a component whose runtime type is a subclass of either
                // type is left untouched.
                if(label.GetType() == typeof(UILabel)) {
                    var _label = label as UILabel;
                    //Font再定義してたら分ける必要があるかもしれない。今はDynamicかそうでないかの判定Dynamic baseの文字の位置を下にずらす
                    if ( _label.font.dynamicFont == null) {
                        FontPosition = new Vector2(_label.transform.localPosition.x, 0.0f);
                        
                    } else {
                        FontPosition = new Vector2(_label.transform.localPosition.x, -5.0f);
                        
                    }
                    _label.transform.localPosition = FontPosition;

                    continue;
                }
                if (label.GetType() == typeof(UIGradientLabel)) {
                    var _label = label as UIGradientLabel;
                    //Font再定義してたら分ける必要があるかもしれない。今はDynamicかそうでないかの判定Dynamic baseの文字の位置を下にずらす
                    if ( _label.font.dynamicFont == null) {
                        FontPosition = new Vector2(_label.transform.localPosition.x, 2.0f);
                        
                    } else {
                        FontPosition = new Vector2(_label.transform.localPosition.x, -5.0f);
                        
                    }
                    _label.transform.localPosition = FontPosition;

                    continue;
                }
            }
           
        }
    }

    #endregion

}
