/*
 * Frames a web view page. On the first Update after each enable, Init stretches the outline and
 * background sprites to the screen and plays the background panel's animation, and OnDisable
 * clears init so this repeats next time. Closing hides the object and runs CloseCallback once. The
 * return button, hidden in Awake until SetReturnButton is called, asks the WebviewLoader on the
 * same object to load its history URL.
 */
using UnityEngine;

public class WebviewUIController : UIControllerBase {
	public UISprite SpriteOutline;
	public UISprite SpriteBG;
	public UITexture TextureTitle;
	public GameObject CloseButton;
	public GameObject ReturnButton;
	public UIPanel BGPanel;
	public UILabel LabelTitle;

	public bool init = false;

	public System.Action CloseCallback;

	public GameObject uiroot;

	void Awake(){
		if( CloseButton != null) {
			RegistUIButton( CloseButton, "OnCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
		if( ReturnButton != null){
			RegistUIButton( ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
		ReturnButton.SetActive(false);
	}

	void Start() {
	}

	void OnEnable(){
		if( CloseButton != null) {
			UnregistUIButton(CloseButton);
			RegistUIButton( CloseButton, "OnCloseButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "close01");
		}
		if( ReturnButton != null){
			UnregistUIButton(ReturnButton);
			RegistUIButton( ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
	}

	void Update() {
		if( !init) {
			Init();
		}
	}

	public void SetReturnButton(){
		ReturnButton.SetActive(true);
	}

	void OnDisable(){
		init = false;
	}

	public void Init() {
		SpriteOutline.width = Screen.width;
		SpriteOutline.height = Screen.height;
		SpriteBG.width = Screen.width;
		SpriteBG.height = Screen.height;
		// The title texture takes the outline width just set, so it also matches Screen.width.
		TextureTitle.width = SpriteOutline.width;

		BGPanel.animation.enabled = true;
		BGPanel.animation.Play();
		init = true;
	}

	public void SetFrameActive(bool active){
		uiroot.SetActive(active);
	}

	public void OnReturnButtonClicked(){
		gameObject.GetComponent<WebviewLoader>().LoadHistoryUrl();
	}

	public void OnCloseButtonClicked() {
		gameObject.SetActive(false);
		if( CloseCallback != null) {
			CloseCallback();
			CloseCallback = null;
		}
	}

	public void SetTitleLabel(string text) {
		LabelTitle.text = text;
	}
}
