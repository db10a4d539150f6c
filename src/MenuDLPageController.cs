/*
 * Controls a menu page with a mock download panel: the Start and Stop buttons only swap which of
 * the two is visible, and the progress handler shows a slider value as a percentage. The Home and
 * Menu buttons switch pages through PageSwitchManager, and Home is unregistered and grayed when
 * TutorialManager does not allow it.
 */
using UnityEngine;

/// <summary>
/// メニューページコントローラ（ダウンロード模擬ページ用）
/// </summary>
public class MenuDLPageController
	: UIControllerBase
{

	/// <summary>
	/// ホームボタン
	/// </summary>
	public GameObject HomeButton;
	
	/// <summary>
	/// メニューボタン
	/// </summary>
	public GameObject MenuButton;

	/// <summary>
	/// ダウンロード開始ボタン
	/// </summary>
	public GameObject DownloadStartButton;

	/// <summary>
	/// ダウンロード停止ボタン
	/// </summary>
	public GameObject DownloadStopButton;

	/// <summary>
	/// ダウンロードプログレスバー
	/// </summary>
	public UISlider ProgressBar;
	
	/// <summary>
	/// プログレス％
	/// </summary>
	public UILabel Percent;
	
	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
		// 各ボタンイベントをセット
		if (null != HomeButton)
		{
			// The check runs once, in Awake, so Home keeps this state for the page's lifetime even
			// if the tutorial allows it later. GetComponentInChildren also searches the button
			// itself and uses the first UISprite it finds.
			if (!TutorialManager.CanOpenHome())
			{
				UnregistUIButton(HomeButton);
								
				// 灰色に変える
				HomeButton.GetComponentInChildren<UISprite>().color = Color.gray;
			}
			else
			{
				RegistUIButton(HomeButton, "OnHomeButtonClicked", UIButtonMessage.Trigger.OnClick);
			}
		}
		if (null != MenuButton)
		{
			RegistUIButton(MenuButton, "OnMenuButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (null != DownloadStartButton)
		{
			RegistUIButton(DownloadStartButton, "OnDownloadStartButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
		if (null != DownloadStopButton)
		{
			RegistUIButton(DownloadStopButton, "OnDownloadStopButtonClicked", UIButtonMessage.Trigger.OnClick);
		}
	}

	/// <summary>
	/// 表示
	/// </summary>
	void OnEnable()
	{
		// Each showing starts with only Start visible, whatever state the buttons were left in.
		DownloadStartButton.SetActive(true);
		DownloadStopButton.SetActive(false);
	}
	
	/// <summary>
	/// ホームボタンタップ
	/// </summary>
	public void OnHomeButtonClicked()
	{
		// ホームページへ遷移
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"home_page",
			PageSwitchManager.Effect.Loading,
			PageSwitchManager.LoadType.Normal,
			new HomePagePretask(true),
			null
		);
	} // OnHomeButtonClicked();

	/// <summary>
	/// メニューボタンタップ
	/// </summary>
	public void OnMenuButtonClicked()
	{
		// メニューページへ遷移
		Singleton<PageSwitchManager>.Instance.SwitchPage(
			"menu_top_page",
			PageSwitchManager.Effect.Fade,
			PageSwitchManager.LoadType.Normal,
			new MenuPagePretask(),
			null
		);
	} // OnMenuButtonClicked();

	/// <summary>
	/// ダウンロード開始ボタンタップ
	/// </summary>
	public void OnDownloadStartButtonClicked()
	{
		DownloadStartButton.SetActive(false);
		DownloadStopButton.SetActive(true);
	}
	
	/// <summary>
	/// ダウンロード停止ボタンタップ
	/// </summary>
	public void OnDownloadStopButtonClicked()
	{
		DownloadStartButton.SetActive(true);
		DownloadStopButton.SetActive(false);
	}

	/// <summary>
	/// プログレス変更
	/// </summary>
	public void OnDownloadPercentChange()
	{
		// UISlider.value runs from 0 to 1, and FloorToInt rounds down, so 0.456 shows "45%" and
		// only a full bar shows "100%".
		Percent.text = string.Format("{0}%", Mathf.FloorToInt(ProgressBar.value * 100));
	} // OnDownloadPercentChange()
}
