/*
 * Test page controller with a single return button that, when clicked, calls PageLoader's
 * CleanLoad with "index_page".
 */
using UnityEngine;

/// <summary>
/// テスト用コントローラ
/// 本番ではいらない
/// </summary>
public class TestNguiController : UIControllerBase
{
    // 各UIオブジェクト
    public GameObject ReturnButton;

    //---------------------------------------------
    // 初期化処理
    //---------------------------------------------
    void Awake()
    {
        // ボタンイベント登録
        if (ReturnButton != null)
        {
            // Registration is skipped when the field is unassigned, and the button then does
            // nothing.
            RegistUIButton(ReturnButton, "OnReturnButtonClicked");
        }
    }

    //---------------------------------------------
    // 更新
    //---------------------------------------------
    void Update()
    {

    }


    // クラスへの操作関数

    public void OnReturnButtonClicked()
    {
        Singleton<PageLoader>.Instance.CleanLoad("index_page");
    }
}
