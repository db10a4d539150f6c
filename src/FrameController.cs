/*
 * Controls a popup frame around a web view. InitMargin stores the pixel margins of the web view.
 * On first use, ShowWebView wires up the close button and sizes the frame, its backing, the title
 * and the close button from those margins and the screen size. enablePopUp and disablePopUp show
 * or hide the panel, block or restore back input, and move the panel between the popup and common
 * layers. Start hides the panel.
 */
using UnityEngine;

public class FrameController : UIControllerBase
{
	public Camera camera;
	public UIRoot frameRoot;
	public GameObject frameWindow;
	public GameObject closeButton;
	public GameObject framePanel;
	public GameObject webViewObjectParent;
	public GameObject Frame;
	public GameObject TitleGroup;
	public GameObject Title;
	public GameObject FrameBack;
	float frameWindowZ = -5;
	float closeButtonZ = -10;
	bool closeButtonPushed;
	
	int webViewLeftMargin, webViewTopMargin, webViewRightMargin, webViewBottomMargin;

	private void Awake()
	{
		closeButtonPushed = false;
	}
	
	public bool getCloseButtonPushed()
	{
		return closeButtonPushed;
	}
	
	public void InitMargin(int webViewLeftMargin_, int webViewTopMargin_, int webViewRightMargin_, int webViewBottomMargin_, float frameVerticalMargin_, float frameHorizontalMargin_)
	{
		webViewLeftMargin = webViewLeftMargin_;
		webViewTopMargin = webViewTopMargin_;
		webViewRightMargin = webViewRightMargin_;
		webViewBottomMargin = webViewBottomMargin_;
		
	}
	
	public void InitMargin(int webViewLeftMargin_, int webViewTopMargin_, int webViewRightMargin_, int webViewBottomMargin_, float frameLeftMargin_, float frameTopMargin_, float frameRightMargin_, float frameBottomMargin_)
	{
		webViewLeftMargin = webViewLeftMargin_;
		webViewTopMargin = webViewTopMargin_;
		webViewRightMargin = webViewRightMargin_;
		webViewBottomMargin = webViewBottomMargin_;
	}
	
	void Start(){
		disablePopUp();
	}
	
	void InitWebView()
	{
		RegistUIButton(closeButton, "OnWebViewCloseButtonClicked", UIButtonMessage.Trigger.OnClick);
		SetFrameIntoWebView();
		SetCloseButtonIntoFrame();
	}
	
	public void ShowWebView(bool hasBeenInitialized)
	{
		// The caller decides whether setup has run. SetFrameIntoWebView multiplies the existing
		// title and sprite scales, so every run scales them again.
		if(!hasBeenInitialized)
			InitWebView();
		closeButtonPushed = true;
		
	}
	
	// Update is called once per frame
	void Update () {
	}
		
	public void enablePopUp()
	{
		framePanel.SetActive(true);
		webViewObjectParent.SetActive(true);
		LayerManager.DisableBackInput();
		LayerManager.ChangeLayerRecursively(framePanel.transform, Config.LAYER_2DPOPUP);
	}
	public void disablePopUp()
	{
		framePanel.SetActive(false);
		webViewObjectParent.SetActive(false);
		LayerManager.EnableBackInput();
		LayerManager.ChangeLayerRecursively(framePanel.transform, Config.LAYER_2DCOMMON);
	}

	void OnWebViewCloseButtonClicked()
	{
		Debug.Log("onWebViewCloseButtonClicked");
		closeButtonPushed = false;
	}
	
	void SetCloseButtonIntoFrame()
	{
	}
	
	void SetFrameIntoWebView()
	{
		// The scale is the screen size minus the margins; the offset is half the margin
		// difference, using integer division. For example, 1080x1920 with margins 12, 68, 18, 20
		// gives scale 1050x1832 and position (-3, 24). Margins left at zero fill the whole screen.
		Frame.transform.localScale = new Vector3(Screen.width - webViewLeftMargin - webViewRightMargin, Screen.height - webViewTopMargin - webViewBottomMargin, 0);
		Frame.transform.localPosition = new Vector3((webViewLeftMargin - webViewRightMargin)/2, (webViewTopMargin - webViewBottomMargin)/2, frameWindowZ);
		Debug.Log("Screen.Width:" + Screen.width + " Screen.height:" + Screen.height);
		Debug.Log("Frame.transform.localScale");
		Debug.Log(Frame.transform.localScale);
		
		// The backing is 4 units wider and 2 units taller than the frame and shares the frame's
		// position.
		FrameBack.transform.localScale = new Vector3(Frame.transform.localScale.x + 4, Frame.transform.localScale.y + 2, frameWindowZ);
		FrameBack.transform.localPosition = Frame.transform.localPosition;
		TitleGroup.transform.localPosition = new Vector3(0, Frame.transform.localScale.y/2 - 2, frameWindowZ);
		// scale is the backing width divided by the title's local width. The title group and the
		// close button sprite are multiplied by it so they follow the frame width.
		float scale = FrameBack.transform.localScale.x / Title.transform.localScale.x;
		TitleGroup.transform.localScale = new Vector3(TitleGroup.transform.localScale.x * scale, TitleGroup.transform.localScale.y * scale, TitleGroup.transform.localScale.z);
		// The button sits at half the backing's width, one scaled title height above the title
		// group.
		closeButton.transform.localPosition = new Vector3(FrameBack.transform.localScale.x/2, TitleGroup.transform.localPosition.y + Title.transform.localScale.y * scale, closeButtonZ); 
		Transform closeButtonSprite = closeButton.transform.GetComponentInChildren<UISprite>().transform;
		closeButtonSprite.localScale = new Vector3(closeButtonSprite.localScale.x * scale, closeButtonSprite.localScale.y * scale, 1);
	}
}
