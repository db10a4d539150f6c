/*
 * Runs a scripted conversation scene. Each step reads a serif record from the database and shows
 * up to five character portraits with faces, a background, an effect, sounds and a line of text,
 * then waits for a click to advance. GoNext drives every step. For menu and unit stories it walks
 * the serif list by index; otherwise it follows serifGoto order numbers. When a chain ends, it
 * chooses the next page, battle or tutorial status from SerifId and currentOrder. OnEnable sets
 * the starting order and loads user data for name substitution, then either starts at once or
 * plays a title sequence (ShowStoryTitle, StartFade, StartConversation) that calls GoNext later.
 * FadeEffect blocks input and OnFadeFinished restores it, while previousEffectWasFade,
 * effectObject and the emotion references carry state between steps until StopEffect and
 * StopEmotion clear them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Most fields are inspector references that the methods below use without null checks, so each one
/// must be assigned in the scene. Input is gated through NGUICamera's event mask rather than by
/// disabling buttons, and the public handlers OnSkipButtonClicked, OnFrameButtonClicked and
/// OnFadeFinished are the only entry points after OnEnable.
/// </summary>
public class ConversationPageController : UIControllerBase
{
	/// <summary>
	/// GoNext and ShowStoryTitle switch this camera on before anything is drawn.
	/// </summary>
	public Camera Cam;
	public GameObject SkipButton;
	public GameObject FrameButton;
	public GameObject Icon;
	public GameObject FrameObject;

	/// <summary>
	/// Tint that setCharacterLight gives to characters whose status is not 1, and the target colour
	/// of GoBackTween; Update copies each body's colour to its face, so faces dim with it.
	/// </summary>
	public Color	BackColor;

	public UILabel LabelTitle;
	/// <summary>
	/// Holds the serif text. OnFrameButtonClicked checks it for a CustomTypewriterEffect to decide
	/// whether a click finishes the line or advances to the next one.
	/// </summary>
	public UILabel LabelContent;
	/// <summary>
	/// Its eventReceiverMask is the only input gate here: disableUserClick and enableUserClick
	/// switch it between the none layer and the tutorial layer.
	/// </summary>
	public UICamera NGUICamera;

	public UITexture TextureBG;
	/// <summary>
	/// Shown in place of TextureBG when the background name is "transparent".
	/// </summary>
	public UITexture TransparentTextureBG;
	public UITexture TextureLeft;
	public UITexture TextureLeftBehind;
	public UITexture TextureCenter;
	/// <summary>
	/// Middle-slot texture for item images whose names start with materia_, evolutionmaterial_ or
	/// pentagram_. DisplayACharacterOrMaterial sizes it to the loaded texture and disables
	/// TextureCenter when it is used.
	/// </summary>
	public UITexture TextureCenterMat;
	public UITexture TextureRight;
	public UITexture TextureRightBehind;

	/// <summary>
	/// Face overlays drawn over the matching body textures. Each is enabled only when its face
	/// image loads, and Update keeps its colour equal to its body's colour.
	/// </summary>
	public UITexture FaceLeft;
	public UITexture FaceLeftBehind;
	public UITexture FaceCenter;
	public UITexture FaceRight;
	public UITexture FaceRightBehind;

	private GameObject			effectObject;	//現在、再生中のエフェクト
	public GameObject[] 		effects;		//エフェクトが入れられた配列
	public GameObject			whiteFadeEffect;	//白いフェードエフェクト
	public GameObject			blackFadeEffect;	//黒いフェードエフェクト

	/// <summary>
	/// True after FadeEffect has run and false after a particle effect or a newly shown story line.
	/// Callers of StopEffect pass its negation, so a shared fade object held in effectObject is
	/// only hidden and not destroyed with it. In story mode it also tells GoNext that a break fade
	/// has already played.
	/// </summary>
	private bool				previousEffectWasFade;
	/// <summary>
	/// Direction of the last fade. OnFadeFinished advances the conversation only after a fade to
	/// opaque, which is stored here as false.
	/// </summary>
	private bool				currentFadeIsFadeIn;

	public GameObject			rootEffect;		//背景エフェクトの親オブジェクト
	public GameObject			panelEffect;	//UIに表示させるエフェクトの親オブジェクト

	//ストーリー後部分
	public GameObject 	conversationLeftPanel;
	/// <summary>
	/// Character panels that ShowStoryTitle hides and the end of GoNext fades back in after the
	/// title card; storyPanel is the title card and dialogPanel the text box.
	/// </summary>
	public GameObject 	conversationMiddlePanel;
	public GameObject 	conversationRightPanel;
	public GameObject 	storyPanel;
	public GameObject 	dialogPanel;
	public UILabel chapter;
	public UILabel subChapter;
	public UILabel storyTitle;
	/// <summary>
	/// Set in OnEnable when a StoryMstModel exists. While it is true, the title sequence runs and
	/// OnFadeFinished does not advance; the next GoNext fades the character panels in and clears
	/// it.
	/// </summary>
	private bool showStory;
	/// <summary>
	/// Deferred skip-button visibility, set only when no tutorial case in OnEnable hid the button.
	/// It is read at the end of GoNext once the title card is gone.
	/// </summary>
	private bool mustShowSkipButton;

	/// <summary>
	/// Emotion prefabs that DoAnAction instantiates for action codes 8, 7, 10 and 9 respectively.
	/// </summary>
	public GameObject 	angryEmotion;
	public GameObject 	funEmotion;
	public GameObject	negativeEmotion;
	public GameObject	sweatEmotion;

	/// <summary>
	/// Per-slot offsets for each emotion, applied by LaunchEmotionPrefab to the slot's emotion
	/// parent. Only left, middle and right exist because LaunchEmotionPrefab handles only character
	/// codes 1, 3 and 4.
	/// </summary>
	public Vector3 LeftCharacterAngryPosition = new Vector3(-10f,7.5f,0f);
	public Vector3 MiddleCharacterAngryPosition = new Vector3(0f,0f,0f);
	public Vector3 RightCharacterAngryPosition = new Vector3(0f,0f,0f);

	public Vector3 LeftCharacterFunPosition = new Vector3(0f,0f,0f);
	public Vector3 MiddleCharacterFunPosition = new Vector3(0f,0f,0f);
	public Vector3 RightCharacterFunPosition = new Vector3(0f,0f,0f);
	
	public Vector3 LeftCharacterSweatPosition = new Vector3(0f,0f,0f);
	public Vector3 MiddleCharacterSweatPosition = new Vector3(0f,0f,0f);
	public Vector3 RightCharacterSweatPosition = new Vector3(0f,0f,0f);
	
	public Vector3 LeftCharacterNegativePosition = new Vector3(0f,0f,0f);
	public Vector3 MiddleCharacterNegativePosition = new Vector3(0f,0f,0f);
	public Vector3 RightCharacterNegativePosition = new Vector3(0f,0f,0f);

	
	/// <summary>
	/// Last emotion instance per slot, kept so StopEmotion can destroy it. LaunchEmotionPrefab
	/// overwrites the reference each time; the click and skip handlers call StopEmotion before
	/// GoNext, so the earlier instance is gone by then.
	/// </summary>
	private GameObject LeftCharacterEmotion;
	private GameObject LeftBehindCharacterEmotion;
	private GameObject MiddleCharacterEmotion;
	private GameObject RightCharacterEmotion;
	private GameObject RightBehindCharacterEmotion;

	/// <summary>
	/// Parents that LaunchEmotionPrefab moves to the emotion offset and StopEmotion moves back to
	/// zero.
	/// </summary>
	public GameObject LeftCharacterEmotionParent;
	public GameObject MiddleCharacterEmotionParent;
	public GameObject RightCharacterEmotionParent;

	/// <summary>
	/// currentOrder is the serif order last shown, and nextOrder is the one GoNext shows next (the
	/// shown record's serifGoto). A nextOrder of -1 makes GoNext run its exit logic instead of
	/// showing a line, and TutorialManager.order mirrors currentOrder after every step.
	/// </summary>
	public int currentOrder;
	public int nextOrder;
	/// <summary>
	/// Chooses the exit path when a chain ends: 1 selects the order-threshold chain and 10001 to
	/// 10032 select per-id branches. In order mode it is refreshed from each loaded record.
	/// </summary>
	public int SerifId;
	/// <summary>
	/// Copied from TutorialManager every frame by Update and not read anywhere in this class.
	/// </summary>
	public int TutorialStep;
	public int TutorialPptId;
	/// <summary>
	/// Serif currently shown. OnFrameButtonClicked rebuilds the full text from it, and
	/// setBackground reads its background name, so it must be set before either runs.
	/// </summary>
	private SerifDetailModel detailModel;
	private UserDataModel userData;
	/// <summary>
	/// Index into the serif list for menu and unit stories. After a line is shown it already points
	/// at the next line, so index - 1 is the line on screen; exits reset it to 0.
	/// </summary>
	private int MenuStorySerifIndex;

	/// <summary>
	/// Uniform scale for emotion instances; on the right slot the x scale is negated for every
	/// emotion except fun (code 7).
	/// </summary>
	public float emotionScale = 1f;

	/// <summary>
	/// OnEnable clears it during the fourth tutorial battle, at the same time as pausing time, so
	/// lines then appear whole and clicks always advance.
	/// </summary>
	public bool useTypewriter = true;

	public Vector2 characterVibrationCoordinate = new Vector2(0.15f,0.05f);			//キャラクターの振動幅
	public float characterVibrationSpeed = 3f/2f;						//キャラクターの振動速度
	public Vector2 backgroundVibrationCoordinate = new Vector2(0.05f,0f);			//背景の振動幅
	public float backgroundVibrationSpeed = 0.6f;						//背景の振動速度

    #region tutorial
    /// <summary>
    /// 4回目チュートリアルのバトル終了時にactiveを戻す必要があるオブジェクト
    /// </summary>
    private static readonly HashSet<int> backToBattleOrdersInForthBattle = new HashSet<int>() { 150, 152, 155 };

    void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// Undoes the button registrations made by OnEnable, with the same null checks, so each enable
	/// starts from unregistered buttons.
	/// </summary>
	void OnDisable()
	{
		if (SkipButton != null)
		{
			UnregistUIButton(SkipButton);
		}

		if (FrameButton != null)
		{
			UnregistUIButton(FrameButton);
		}
	}


	/// <summary>
	/// Runs each time the page is shown. It registers buttons, picks the starting order and serif,
	/// and then either starts the title sequence or shows the first line immediately.
	/// </summary>
	void OnEnable()
	{
		SetAtlasTexture();

		if (SkipButton != null)
		{
			RegistUIButton(this.SkipButton, "OnSkipButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (FrameButton != null)
		{
			// With time paused (timeScale 0) the frame button uses the no-delay registration and a
			// 0 delay; otherwise 0.5 is passed. This test reads timeScale before the fourth-battle
			// check below sets it to 0.
			if (Time.timeScale == 0){
				RegistUIButtonWithoutDelay(this.FrameButton, "OnFrameButtonClicked", UIButtonMessage.Trigger.OnClick, 0f, "Dummy for silent");
			}
			else {
				RegistUIButton(this.FrameButton, "OnFrameButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, "Dummy for silent");
			}
		}
		if (TutorialManager.IsFourthBattle()) {
			Time.timeScale = 0f;
			useTypewriter = false;
		} else {
			useTypewriter = true;
		}
		// userData is used only to replace <主人公> with the player's name. When the model is absent
		// it is requested from /user and stored by OnReceiveUserInfo, and lines shown before the
		// reply keep the placeholder.
		userData = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
		if( userData == null ) {
			var request = MsgPackDataAPI.CreateConnection<UserDataRes>("/user", OnReceiveUserInfo);
			Singleton<BasicConnectionUtility>.Instance.StartConnection(request, null, PageSwitchManager.Effect.None);

		}
		// During early tutorial steps the conversation resumes from the order and serif id saved
		// in TutorialManager. Otherwise it starts at order 46 when IsPentagramEndOrLastStepStart
		// holds and at 1 if not, and it takes SerifId from the first serif, so the list must be
		// loaded and non-empty.
		if (TutorialManager.inTutorial && TutorialManager.step <= TutorialManager.tutorialLastStepBeforeUnitStoryPossible) {
			this.nextOrder = this.currentOrder = TutorialManager.order;
			this.SerifId = TutorialManager.serif_id;
		}
		else {
			if(TutorialManager.IsPentagramEndOrLastStepStart()) {
				this.nextOrder = this.currentOrder = 46;
			} else {
				this.nextOrder = this.currentOrder = 1;
			}
			SerifListModel tempSerif = Singleton<DataBase>.Instance.GetModel<SerifListModel>();
			this.SerifId = tempSerif.serifList[0].serifId;
		}

		if (TutorialManager.IsFourthBattle()) {
			// These four tutorial situations hide the skip button outright; every other case
			// defers showing it through mustShowSkipButton.
			SkipButton.SetActive(false);
		}
		else if (TutorialManager.IsFirstNormalSummon()) {
			SkipButton.SetActive(false);
		}
		else if (TutorialManager.IsFirstEnhancement()) {
			SkipButton.SetActive(false);
		}
		else if (TutorialManager.IsFirstQuest()) {
			SkipButton.SetActive(false);
		}
		else {
			mustShowSkipButton = true; //If we set SkipButton to true here, it will be visible from the beginning
		}


		// A StoryMstModel in the database asks for the title card; ShowStoryTitle sets it back to
		// null, so the next enable goes straight to the conversation unless something stores it
		// again.
		StoryMstModel temp = Singleton<DataBase>.Instance.GetModel<StoryMstModel>();
		if (temp != null) {
			showStory = true;
		}

		// The title path defers GoNext and enableUserClick to StartConversation, about 3 seconds
		// later.
		if (showStory) {
			ShowStoryTitle();
		} else {
			GoNext();
			enableUserClick();
		}

		// OnSkipButtonClicked disables this collider, so it is switched back on for every new
		// conversation.
		BoxCollider boxCollider = SkipButton.GetComponent<BoxCollider>();
		boxCollider.enabled = true;
     }

	// Update is called once per frame
	void Update()
	{
		// Copies tutorial progress for display only.
		this.TutorialStep = TutorialManager.step;
		this.TutorialPptId = TutorialManager.ppt_id;

		// Each visible face takes its body's colour every frame, so a TweenColor fade or dim on
		// the body also covers the face. Hidden faces are skipped.
		if (FaceLeft.enabled)
		{
			FaceLeft.color = TextureLeft.color;
		}
		
		if (FaceLeftBehind.enabled)
		{
			FaceLeftBehind.color = TextureLeftBehind.color;
		}
		
		if (FaceRight.enabled)
		{
			FaceRight.color = TextureRight.color;
		}
		
		if (FaceRightBehind.enabled)
		{
			FaceRightBehind.color = TextureRightBehind.color;
		}
		
		if (FaceCenter.enabled)
		{
			FaceCenter.color = TextureCenter.color;
		}
	}
	
	/// <summary>
	/// First step of the title sequence. It hides the dialog, the panels and every character and
	/// face texture, fills the title labels, and puts an opaque black fade over the background of
	/// the first line. StartFade is scheduled 2 seconds later.
	/// </summary>
	void ShowStoryTitle() {
		SkipButton.SetActive(false);
		dialogPanel.SetActive(false);
		conversationLeftPanel.SetActive(false);
		conversationRightPanel.SetActive(false);
		conversationMiddlePanel.SetActive(false);

		TextureLeft.enabled = false;
		TextureLeftBehind.enabled = false;
		TextureCenter.enabled = false;
		TextureCenterMat.enabled = false;
		TextureRight.enabled = false;
		TextureRightBehind.enabled = false;

		FaceLeft.enabled = false;
		FaceLeftBehind.enabled = false;
		FaceCenter.enabled = false;
		FaceRight.enabled = false;
		FaceRightBehind.enabled = false;

		StoryMstModel temp = Singleton<DataBase>.Instance.GetModel<StoryMstModel>();
		if (temp != null) {
			// Chapter and subchapter are shown only for questType 1 and are set to empty
			// otherwise, so text from an earlier story does not remain.
			if (temp.questType == 1) {
				chapter.text = temp.@title;
				subChapter.text = temp.@subtitle;
			}
			else {
				chapter.text = string.Empty;
				subChapter.text = string.Empty;
			}
			storyTitle.text = temp.questName;
			Singleton<DataBase>.Instance.SetModel<StoryMstModel>(null);
		}

		FadePanelSetVisible(storyPanel);
		storyPanel.SetActive(true);
		Cam.enabled = true;

		// Forcing the black fade fully opaque hides the background until StartFade fades it away.
		FadePanelSetVisible(blackFadeEffect);
		blackFadeEffect.SetActive(true);
		// Loads the serif at the current MenuStorySerifIndex into detailModel before
		// setBackground, because setBackground reads the texture name from detailModel.
		detailModel = Singleton<DataBase>.Instance.GetModel<SerifListModel>().GetSerifDetailByIndex(MenuStorySerifIndex);
		setBackground(detailModel.backgroundImg);
		// Timeline: title at 0 s, fade at 2 s, first line at 3 s (StartFade adds another second).
		Invoke("StartFade", 2);
	}

	/// <summary>
	/// Fades the black overlay from 1 to 0 over 1 s through FadeEffect, which blocks clicks, and
	/// fades the title card out after 0.3 s over 0.5 s. currentFadeIsFadeIn is set to true so
	/// OnFadeFinished does not advance the conversation.
	/// </summary>
	void StartFade() {
		this.effectObject = blackFadeEffect;
		FadeEffect(currentFadeIsFadeIn = true);
		FadePanel(storyPanel, 1, 0, 0.3f, 0.5f);
		Invoke("StartConversation", 1);
	}

	/// <summary>
	/// Last step of the title sequence: hides the title card, fades the dialog in from 0 to 1 over
	/// 1 s, shows the first line and opens input.
	/// </summary>
	void StartConversation() {
		storyPanel.SetActive(false);
		FadePanel(dialogPanel, 0, 1, 0, 1);
		dialogPanel.SetActive(true);
		GoNext();
		enableUserClick();
	}

	/// <summary>
	/// Works only when the object already carries a TweenAlpha; without one it returns and the
	/// panel keeps its alpha. The duration is written before Begin restarts the tween, and from, to
	/// and delay are set afterwards, then played. For example, FadePanel(storyPanel, 1, 0, 0.3f,
	/// 0.5f) starts 0.3 s later and takes 0.5 s.
	/// </summary>
	void FadePanel(GameObject go, float from, float to, float delay, float duration)
	{
		TweenAlpha itweenAlpha =  go.GetComponent<TweenAlpha>();
		if (itweenAlpha == null)
		{
			return;
		}
		itweenAlpha.duration = duration;
		itweenAlpha = UITweener.Begin<TweenAlpha>(go.gameObject, itweenAlpha.duration);
		itweenAlpha.from = from;
		itweenAlpha.to = to;
		itweenAlpha.delay = delay;
		itweenAlpha.Play();
	}

	/// <summary>
	/// A zero-length tween from 1 to 1 that puts the object at full alpha regardless of where an
	/// earlier fade left it.
	/// </summary>
	void FadePanelSetVisible(GameObject go)
	{
		TweenAlpha itweenAlpha =  go.GetComponent<TweenAlpha>();
		if (itweenAlpha == null)
		{
			return;
		}
		itweenAlpha.duration = 0;
		itweenAlpha = UITweener.Begin<TweenAlpha>(go.gameObject, itweenAlpha.duration);
		itweenAlpha.from = 1;
		itweenAlpha.to = 1;
		itweenAlpha.delay = 0;
		itweenAlpha.Play();
	}

	/// <summary>
	/// The mask keeps only the LAYER_NONE bit, so the NGUI camera delivers no clicks to the
	/// conversation buttons. It is used while fades run and while page-switch requests are pending.
	/// </summary>
	void disableUserClick() {
		Debug.LogWarning("disableUserClick");
		NGUICamera.eventReceiverMask = (1 << Config.LAYER_NONE);
	}

	/// <summary>
	/// Only objects on LAYER_TUTORIAL receive clicks after this, so the frame and skip buttons must
	/// sit on that layer.
	/// </summary>
	void enableUserClick() {
		Debug.LogWarning("enableUserClick");
		NGUICamera.eventReceiverMask = (1 << Config.LAYER_TUTORIAL);
	}

	/// <summary>
	/// Blocks input and disables the skip collider, which OnFadeFinished or the next OnEnable
	/// re-enables. It then jumps ahead in one of three ways: to the next breakpoint for menu
	/// stories, straight back to the unit page for unit stories, or to the end of the chain
	/// otherwise.
	/// </summary>
	public void OnSkipButtonClicked()
	{
		disableUserClick();
	
		BoxCollider boxCollider = SkipButton.GetComponent<BoxCollider>();
		boxCollider.enabled = false;

		if (MenuStoryPageController.IsShowingMenuStorySerif)
		{
			int breakpointIndex = Singleton<DataBase>.Instance.GetModel<SerifListModel>().GetNextBreakpointIndex(MenuStorySerifIndex - 1);
			// No further breakpoint (-1), or a breakpoint on the final line, ends the story and
			// returns to the menu story page.
			if (breakpointIndex == -1 || breakpointIndex == Singleton<DataBase>.Instance.GetModel<SerifListModel>().serifList.Length - 1)
			{
				MenuStoryPageController.IsShowingMenuStorySerif = false;
				MenuStorySerifIndex = 0;
				StopEmotion();
				StopEffect(false);
				Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
				Singleton<PageSwitchManager>.Instance.SwitchPage("menu_story_page",
													 PageSwitchManager.Effect.Loading,
													 PageSwitchManager.LoadType.Clean,
													 new MenuStoryPagePretask(),
													 null);
			}
			else
			{	
				MenuStorySerifIndex = breakpointIndex + 1;
				StopEmotion();
				StopEffect(false);
				// Effect code 4 is the black fade to opaque (DisplayEffect subtracts 1, which
				// selects case 3).
				DisplayEffect(4, 0);
			}
		}
		else if (UnitDetailPageController.IsShowUnitStoryConversation)
		{
			// Unit story skip: clears the flag and index, stops visuals and reopens the unit
			// detail page. The pretask depends on whether a collection model is selected and on
			// PageSettings being 2.
			UnitDetailPageController.IsShowUnitStoryConversation = false;
			MenuStorySerifIndex = 0;
            var usm = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
            if (usm.collectionModel == null)
            {
                StopEmotion();
            	StopEffect(false);
				Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
				if (UnitDetailPageController.PageSettings == 2)
				{
					Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page",
						PageSwitchManager.Effect.Loading,
						PageSwitchManager.LoadType.Clean,
						new UnitDetailPretask(true),
						null);
				}
				else
				{
					Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page",
						PageSwitchManager.Effect.Loading,
						PageSwitchManager.LoadType.Clean,
						new UnitDetailPretask(),
						null);
				}
			}
			else
			{
				StopEmotion();
				StopEffect(false);
				Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
				Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page",
				                                                 PageSwitchManager.Effect.Loading,
				                                                 PageSwitchManager.LoadType.Clean,
				                                                 new UnitDetailPretask(0),
				                                                 null);
			}
		}
		else
		{
			// A nextOrder of -1 sends GoNext into its exit logic, with three tutorial overrides.
			// After the first battle, currentOrder 20 becomes 25, which the SerifId 1 chain treats
			// as below 26; currentOrder 30 instead sets nextOrder 44, which GoNext turns into the
			// second-battle status outside the first map.
			this.nextOrder = -1;
			if (TutorialManager.IsFirstBattleEnd()) {
				if (this.currentOrder <= 25) {
					this.currentOrder = 25;
				} else {
					this.nextOrder = 44;
				}

			}
			else if (TutorialManager.IsSecondMap() && this.currentOrder > 66)
			{
				// Past order 66 on the second map, the skip goes to order 97, which GoNext turns
				// into the third-battle status and the area page when SerifId is 1.
				this.nextOrder = 97;
			}
			else if (TutorialManager.IsFirstPentagram())
			{
				// Forces the next step to order 15; GoNext switches to the pentagram page when
				// that record is serif 10032.
				this.currentOrder = 14; 
				this.nextOrder = 15;
			}
			this.StopEmotion();
			this.StopEffect(false);
			this.GoNext();
		}
	}

	/// <summary>
	/// Always hides the current effect and stops any iTween shake first. If a typewriter effect is
	/// still attached, the click completes the line with the full text and name substitution and
	/// removes the effect. A click with no typewriter attached clears emotions, increments ppt_id
	/// and advances.
	/// </summary>
	public void OnFrameButtonClicked()
	{


		this.StopEffect(false);
		this.StopAction();


		CustomTypewriterEffect temp = LabelContent.GetComponent<CustomTypewriterEffect>();
		if( temp != null ) {
			string serifText = detailModel.serif;
			// The label holds only the text typed so far, so the full line is rebuilt from
			// detailModel.
			LabelContent.text = UILabelUtility.ReplaceNewLine(serifText, "nl");
			if (userData != null && !string.IsNullOrEmpty (userData.name)) {
				LabelTitle.text = LabelTitle.text.Replace ("<主人公>", userData.name);
				LabelContent.text = LabelContent.text.Replace ("<主人公>", userData.name);
			}
			Destroy(temp);
		} else {
			this.StopEmotion();
			TutorialManager.ppt_id++;
			this.GoNext();
		}
	}

	/// <summary>
	/// Tweens the character to BackColor using the duration already on its TweenColor; without that
	/// component nothing changes.
	/// </summary>
	void GoBackTween(GameObject chara)
	{
		TweenColor tween = chara.GetComponent<TweenColor>();
		if (tween != null)
		{
			tween = TweenColor.Begin(chara, tween.duration, BackColor);
		}
	}
	
	/// <summary>
	/// Same as GoBackTween but tweens to white, the lit colour used for status 1.
	/// </summary>
	void GoFrontTween(GameObject chara)
	{
		TweenColor tween = chara.GetComponent<TweenColor>();
		if (tween != null)
		{
			tween = TweenColor.Begin(chara, tween.duration, Color.white);
		}
	}

	/// <summary>
	/// The text frame is hidden only when both speaker and text are empty, for example on a step
	/// that only plays an effect.
	/// </summary>
	void TestIfMustDisplayTextBox() {
		if( string.IsNullOrEmpty(LabelTitle.text) && string.IsNullOrEmpty(LabelContent.text) ) {
			FrameObject.SetActive(false);
		} else {
			FrameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Shows one step. Menu and unit stories go by index through the serif list, other
	/// conversations follow nextOrder, and a nextOrder of -1 runs the exit logic. The tail fades
	/// the character panels in once after the title sequence.
	/// </summary>
	void GoNext()
	{
		this.Cam.enabled = true;
		if (MenuStoryPageController.IsShowingMenuStorySerif || UnitDetailPageController.IsShowUnitStoryConversation)
		{
			
			SerifDetailModel temp = null;
			// temp is the line already on screen; it stays null before the first line.
			if (MenuStorySerifIndex > 0)
			{
				temp = Singleton<DataBase>.Instance.GetModel<SerifListModel>().GetSerifDetailByIndex(MenuStorySerifIndex - 1);
			}
			
			// When the line on screen ends its chain (serifGoto -1) and no fade has run since,
			// this plays a black fade and stops. The fade's OnFadeFinished call re-enters here
			// with previousEffectWasFade true and shows the next line. An index of 0 never
			// triggers it.
			if (temp != null && temp.serifGoto == -1 && this.MenuStorySerifIndex != 0 && !previousEffectWasFade)
			{
				StopEmotion();
				StopEffect(false);
				DisplayEffect(4, 0);
				return;
			}
			
			// Stops the "next" icon pulse; only the typewriter's callback turns it back on, so
			// without the typewriter it stays still.
			this.Icon.GetComponent<TweenScale>().enabled = false;
			this.Icon.transform.localScale = Vector3.one;
			detailModel = Singleton<DataBase>.Instance.GetModel<SerifListModel>().GetSerifDetailByIndex(MenuStorySerifIndex);
			
			// Past the last line the story closes. Menu stories return with LoadType.Normal,
			// unlike the Clean load used by skip, and unit stories follow the same pretask choice
			// as skip.
			if (detailModel == null)
			{
                if (MenuStoryPageController.IsShowingMenuStorySerif)
                {
                    MenuStoryPageController.IsShowingMenuStorySerif = false;
                    MenuStorySerifIndex = 0;
                    Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                    Singleton<PageSwitchManager>.Instance.SwitchPage("menu_story_page",
                                                                     PageSwitchManager.Effect.Loading,
                                                                     PageSwitchManager.LoadType.Normal,
                                                                     new MenuStoryPagePretask(),
                                                                     null);
                }
                else if (UnitDetailPageController.IsShowUnitStoryConversation)
                {
                    UnitDetailPageController.IsShowUnitStoryConversation = false;
                    MenuStorySerifIndex = 0;
                    UnitSelectedModel usm = Singleton<DataBase>.Instance.GetModel<UnitSelectedModel>();
                    Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
                    if (usm.collectionModel == null)
					{
						if (UnitDetailPageController.PageSettings == 2)
						{
							Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page",
								PageSwitchManager.Effect.Loading,
								PageSwitchManager.LoadType.Clean,
								new UnitDetailPretask(true),
								null);
						}
						else
						{
							Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page",
								PageSwitchManager.Effect.Loading,
								PageSwitchManager.LoadType.Clean,
								new UnitDetailPretask(),
								null);
						}
					}
					else
					{
						Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page",
							PageSwitchManager.Effect.Loading,
							PageSwitchManager.LoadType.Clean,
							new UnitDetailPretask(0),
							null);
					}
				}
                return;
            }
			
			// Slot codes 1 to 5 run left to right with the middle as 3; both left slots and the
			// middle are mirrored (rotate true) and both right slots are not.
			DisplayACharacter(detailModel.charaLeftStatus, detailModel.charaLeftAction, TextureLeft, FaceLeft, detailModel.charaLeftImg, detailModel.charaLeftFaceImg, true, 1);
			DisplayACharacter(detailModel.charaLeftBehindStatus, detailModel.charaLeftBehindAction, TextureLeftBehind, FaceLeftBehind, detailModel.charaLeftBehindImg, detailModel.charaLeftBehindFaceImg, true, 2);
			DisplayACharacterOrMaterial(detailModel.charaMiddleStatus, detailModel.charaMiddleAction, TextureCenter, FaceCenter, TextureCenterMat, detailModel.charaMiddleImg, detailModel.charaMiddleFaceImg, true);
			DisplayACharacter(detailModel.charaRightStatus, detailModel.charaRightAction, TextureRight, FaceRight, detailModel.charaRightImg, detailModel.charaRightFaceImg, false, 4);
			DisplayACharacter(detailModel.charaRightBehindStatus, detailModel.charaRightBehindAction, TextureRightBehind, FaceRightBehind, detailModel.charaRightBehindImg, detailModel.charaRightBehindFaceImg, false, 5);
			
			setBackground(detailModel.backgroundImg);
			
			// A totalEffect of 0 means no effect, and DisplayEffect is called only with non-zero
			// codes.
			if (detailModel.totalEffect != 0)
			{
				DisplayEffect(detailModel.totalEffect, detailModel.effectPosition);
			}
			
			// The voice goes before the SE because PlayVoice stops the SE channel first; in the
			// other order, it would cut off the sound effect just started for this line.
			PlayBGM(detailModel.bgm);
			PlayVoice(detailModel.voice , true );
			PlaySE (detailModel.se , false );
			
			
			this.LabelTitle.text = detailModel.speaker;
			this.LabelContent.text = UILabelUtility.ReplaceNewLine(detailModel.serif, "nl");

			// The label is hidden for this frame and re-enabled on the next frame through
			// CoroutineUtility, after the typewriter below has been attached in this frame.
			LabelContent.enabled = false;
			Singleton<CoroutineUtility>.Instance.WaitOneFrame(delegate() {
				LabelContent.enabled = true;
			});

			if( useTypewriter ) {
				CustomTypewriterEffect.AddTypewriterEffect (this.LabelContent.gameObject, 40, delegate {
					this.Icon.GetComponent<TweenScale>().enabled = true;;
				});
			}
			
			// Replaces <主人公> in speaker and text once the player's name is known; otherwise the
			// placeholder stays visible.
			if (userData != null && !string.IsNullOrEmpty(userData.name))
			{
				LabelTitle.text = LabelTitle.text.Replace("<主人公>", userData.name);
				LabelContent.text = LabelContent.text.Replace("<主人公>", userData.name);
			}
			
			TestIfMustDisplayTextBox();
			
			// Story-mode bookkeeping. SerifId comes from TutorialManager here, not from the record
			// as in order mode, and the index moves to the next line. Clearing the fade flag lets
			// the next chain end trigger a break fade.
			currentOrder = nextOrder;
			TutorialManager.order = currentOrder;
			SerifId = TutorialManager.serif_id;
			nextOrder = detailModel.serifGoto;
			MenuStorySerifIndex++;
			previousEffectWasFade = false;
		}
		else if (nextOrder != -1)
		{
			if (this.currentOrder == 9 && this.SerifId == 10002)
			{
				//チュートリアル後半の開始に伴ってチュートリアル前半のユニットを消していいようにします(ページの切り替え自体はストーリー再生後です)
				Singleton<PageLoader>.Instance.SetPageActive("unit_detail_page", false);
			}
			if (SerifId == 1 && nextOrder == 44 && !TutorialManager.IsFirstMap() ) {
				// SerifId 1 heading to order 44 outside the first map does not show order 44. It
				// reports the status and then opens the area page; OnFadeFinished also leaves
				// input blocked for this combination.
				StopEffect (!previousEffectWasFade);
				TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.BeforeSecondBattleStart, delegate(APIRequestBase api) {
					Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
						Singleton<PageLoader>.Instance.SetPageActive ("conversation_page", false);
						Singleton<PageSwitchManager>.Instance.SwitchPage("area_page",
						                                             PageSwitchManager.Effect.Loading,
						                                             PageSwitchManager.LoadType.Clean,
						                                             new AreaPagePretask(1, 1, false),
						                                             null);
					}, PageSwitchManager.Effect.None);
				});
				return;
			}
			else if (SerifId == 1 && nextOrder == 97 && TutorialManager.IsSecondMap())
			{
				TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.BeforeThirdBattleStart, delegate(APIRequestBase api) {
					Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
						Singleton<PageLoader>.Instance.SetPageActive ("conversation_page", false);
						Singleton<PageSwitchManager>.Instance.SwitchPage("area_page",
						                                             PageSwitchManager.Effect.Loading,
						                                             PageSwitchManager.LoadType.Clean,
						                                             new AreaPagePretask(1, 1, false),
						                                             null);
					}, PageSwitchManager.Effect.None);
				});
				return;
			} 
			else if (SerifId == 1 && backToBattleOrdersInForthBattle.Contains(this.currentOrder)) {
				{
					Singleton<PageSwitchManager>.Instance.SwitchPage("battle_page", PageSwitchManager.Effect.None,
					                                                 PageSwitchManager.LoadType.Clean, null, null);
					TutorialManager.order = this.currentOrder + 1;
				}
				return;
			}
			else if (SerifId == 1 && this.currentOrder != nextOrder && this.currentOrder == 153) {
				//戦闘1の最後ユニットを魔導書に放り込む前
				{
					TutorialManager.ppt_id = 187;
					Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page", PageSwitchManager.Effect.None,
					                                                 PageSwitchManager.LoadType.Additional, null, null);
					TutorialManager.order = this.currentOrder + 1;
					transform.parent.parent.gameObject.SetActive(false);
					var battlePage = Singleton<PageLoader>.Instance.GetPage("battle_page") as BattleMainPage;
					if(battlePage != null) {
						battlePage.NoticeEnableBarrierClick();
					}
				}
				return;
			}
			else
			{
				
				this.Icon.GetComponent<TweenScale>().enabled = false;
				this.Icon.transform.localScale = Vector3.one;
				// A missing record at nextOrder returns silently, leaving the previous line on
				// screen.
				detailModel = Singleton<DataBase>.Instance.GetModel<SerifListModel>().GetSerifDetailByOrder(nextOrder);
				
				if (detailModel == null)
				{
					return;
				}
				
				// Record 10032 at order 15 does not display; it hands off to the pentagram page
				// with BGM 1 and closes this page.
				if (detailModel.serifId == 10032 && detailModel.serifOrder == 15) {
					PentagramPageController.pentagramBGMToPlay = 1;
					Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_pentagram_page", PageSwitchManager.Effect.Loading,
					                                                 PageSwitchManager.LoadType.Clean, new TutorialPentagramPagePretask(), null);
					
					
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					return;
				}
				DisplayACharacter(detailModel.charaLeftStatus, detailModel.charaLeftAction, TextureLeft, FaceLeft, detailModel.charaLeftImg, detailModel.charaLeftFaceImg, true, 1);
				DisplayACharacter(detailModel.charaLeftBehindStatus, detailModel.charaLeftBehindAction, TextureLeftBehind, FaceLeftBehind, detailModel.charaLeftBehindImg, detailModel.charaLeftBehindFaceImg, true, 2);
				DisplayACharacterOrMaterial(detailModel.charaMiddleStatus, detailModel.charaMiddleAction, TextureCenter, FaceCenter, TextureCenterMat, detailModel.charaMiddleImg, detailModel.charaMiddleFaceImg, true);
				DisplayACharacter(detailModel.charaRightStatus, detailModel.charaRightAction, TextureRight, FaceRight, detailModel.charaRightImg, detailModel.charaRightFaceImg, false, 4);
				DisplayACharacter(detailModel.charaRightBehindStatus, detailModel.charaRightBehindAction, TextureRightBehind, FaceRightBehind, detailModel.charaRightBehindImg, detailModel.charaRightBehindFaceImg, false, 5);
				
				setBackground(detailModel.backgroundImg);
				
				if (detailModel.totalEffect != 0)
				{
					DisplayEffect(detailModel.totalEffect, detailModel.effectPosition);
				}
				
				PlayBGM(detailModel.bgm);
				PlayVoice(detailModel.voice , true );
				PlaySE (detailModel.se , false );
				
				this.LabelTitle.text = detailModel.speaker;
				this.LabelContent.text = UILabelUtility.ReplaceNewLine(detailModel.serif, "nl");
				// Hidden until the next frame, like in story mode, so the styling and typewriter
				// set below apply first.
				this.LabelContent.enabled = false;
				
				if (userData != null && !string.IsNullOrEmpty(userData.name))
				{
					this.LabelTitle.text = this.LabelTitle.text.Replace("<主人公>", userData.name);
					this.LabelContent.text = this.LabelContent.text.Replace("<主人公>", userData.name);
				}
				
				Debug.Log("detailModel.fontSize " + detailModel.fontSize);
				// fontSize is used as a uniform scale factor on the label: 2 gives scale (2, 2,
				// 2), and 0 or a negative value gives 1.
				if (detailModel.fontSize > 0)
				{
					LabelContent.transform.localScale = new Vector3((float)detailModel.fontSize, (float)detailModel.fontSize, (float)detailModel.fontSize);
				}
				else
				{
					LabelContent.transform.localScale = Vector3.one;
				}

				// A non-empty colour string is parsed with NGUITools.ParseColor from offset 0;
				// empty text resets the label to white, so one line's colour does not carry over
				// to the next.
				if (!string.IsNullOrEmpty(detailModel.color))
				{
					LabelContent.color = NGUITools.ParseColor(detailModel.color, 0);
				}
				else
				{
					LabelContent.color = Color.white;
				}

				Singleton<CoroutineUtility>.Instance.WaitOneFrame(delegate() {
					LabelContent.enabled = true;
				});

				if( useTypewriter ) {
					CustomTypewriterEffect.AddTypewriterEffect (this.LabelContent.gameObject, 40, delegate {
						this.Icon.GetComponent<TweenScale>().enabled = true;;
					});
				}
				
				TestIfMustDisplayTextBox();
				
				// Unlike story mode, SerifId is taken from the record, so a chain can switch
				// conversations through serifGoto.
				this.currentOrder = this.nextOrder;
				TutorialManager.order = currentOrder;
				this.SerifId = this.detailModel.serifId;
				this.nextOrder = this.detailModel.serifGoto;
			}
		}
		else
		{
			// End of chain: destroys a particle effect, or only hides a fade, before choosing
			// where to go.
			StopEffect(!previousEffectWasFade);

			// The battle selection is read now; the callbacks below either reuse it or fetch it
			// again.
			var bsm = BattleSelectedModel.Get();
			// Outside the tutorial, serif 10030 still records the Step62_64 status and opens area
			// page field 2, world 0, before the generic story-end branch can take it.
			if (!TutorialManager.inTutorial && SerifId == 10030)
			{
				disableUserClick();
				TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step62_64BattleStart, delegate(APIRequestBase api) {
					Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
						bsm = BattleSelectedModel.Get();
						bsm.fieldId = 2;
						bsm.worldId = 0;
						Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
						Singleton<PageSwitchManager>.Instance.SwitchPage("area_page",
							PageSwitchManager.Effect.Loading,
							PageSwitchManager.LoadType.Normal,
							new AreaPagePretask(2, 0, false),
							null);
					}, PageSwitchManager.Effect.None);
				});
				return;
			}
			else if (!TutorialManager.inTutorial || SerifId > 10032)
			{
				//ストーリー終了時の処理。
				Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
				if (bsm.conversationState == BattleSelectedModel.ConversationState.Before)
				{
					PageSwitchUtility.GotoBattleScene();
				}
				else
				{
					PageSwitchUtility.ReturnFromBattleScene();
				}
				return;
			}
			else
			{
				// Every tutorial exit below starts from field 1, world 1.
				bsm.fieldId = 1;
				bsm.worldId = 1;
				
				// Captured by the callbacks and assigned inside them, just before
				// loadingTipsLoadTask and BattleTutorialPreTask read it.
				int questId = 0;
				// For SerifId 1 this else-if chain splits currentOrder into ranges, and each
				// branch covers the orders from the previous threshold up to its own, so the order
				// of branches matters. Example: currentOrder 30 fails below 25 and below 26, then
				// takes the below-45 branch.
				if (SerifId == 1 && this.currentOrder < 25)
				{
					// Records FirstBattleStart, then loads loading tips for quest 90001 and
					// switches to the battle scene.
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.FirstBattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							questId = 90001;
							loadingTipsLoadTask(BattleType.SINGLE, questId, 1, delegate {
								Singleton<PageSwitchManager>.Instance.SwitchScene(
								"battle_scene",
								"battle_page",
								PageSwitchManager.Effect.Loading,
								new BattleTutorialPreTask(questId));
							});
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 1 && this.currentOrder < 26)
				{
					// Clicks are blocked and the page is hidden before the request, then the
					// tutorial story page opens with pretask 4.
					disableUserClick();
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.NameInputStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_story_page",
							                                                 PageSwitchManager.Effect.Loading,
							                                                 PageSwitchManager.LoadType.Clean,
							                                                 new TutorialCommonPretask(4),
							                                                 null);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 1 && this.currentOrder < 45)
				{
					// No page switch here: the conversation closes over the area page, order 45 is
					// stored and the area camera is switched back on.
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.order = 45;

					GameObject areaPage = GameObject.Find("AreaPageController");
					if (areaPage != null)
					{
						areaPage.GetComponent<AreaPageController>().SetMainCameraEnable(true);
					}
				}
				else if (SerifId == 1 && this.currentOrder < 63)
				{
					//2戦目開始なので、状態を戻しておく。
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					// The second battle starts after the status request, with quest 90002.
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.SecondBattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							questId = 90002;
							loadingTipsLoadTask(BattleType.SINGLE, questId, 1, delegate {
								Singleton<PageSwitchManager>.Instance.SwitchScene(
								"battle_scene",
								"battle_page",
								PageSwitchManager.Effect.Loading,
								new BattleTutorialPreTask(questId));
							});
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 1 && this.currentOrder < 67)
				{
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.order = 67;
					
					GameObject areaPage = GameObject.Find("AreaPageController");
					if (areaPage != null)
					{
						areaPage.GetComponent<AreaPageController>().SetMainCameraEnable(true);
					}
				}
				else if (SerifId == 1 && this.currentOrder < 101)
				{
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.order = 101;
					
					GameObject areaPage = GameObject.Find("AreaPageController");
					if (areaPage != null)
					{
						areaPage.GetComponent<AreaPageController>().SetMainCameraEnable(true);
					}
				}
				else if (SerifId == 1 && this.currentOrder < 127)
				{
					// Third battle: the quest and step are written into the battle selection
					// inside the callback, and order 127 is stored before switching scenes.
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.ThirdBattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							bsm.questId = 90003;
							bsm.questStepId = 1;
							
							TutorialManager.order = 127;
							
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							questId = bsm.questId;
							loadingTipsLoadTask(BattleType.SINGLE, bsm.questId, bsm.questStepId, delegate {
								Singleton<PageSwitchManager>.Instance.SwitchScene(
								"battle_scene",
								"battle_page",
								PageSwitchManager.Effect.Loading,
								new BattleTutorialPreTask(questId));
							});
						}, PageSwitchManager.Effect.None);
					});
					
				}
				else if (SerifId == 1 && this.currentOrder < 142)
				{
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.order = 142;
					
					GameObject areaPage = GameObject.Find("AreaPageController");
					if (areaPage != null)
					{
						areaPage.GetComponent<AreaPageController>().SetMainCameraEnable(true);
					}
				}
				else if (SerifId == 1 && this.currentOrder < 148)
				{
					// Fourth battle: same pattern with quest 90004 and order 148.
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.FourthBattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							TutorialManager.order = 148;
							
							bsm.questId = 90004;
							bsm.questStepId = 1;
							
							
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							questId = bsm.questId;
							loadingTipsLoadTask(BattleType.SINGLE, bsm.questId, bsm.questStepId, delegate {
								Singleton<PageSwitchManager>.Instance.SwitchScene(
								"battle_scene",
								"battle_page",
								PageSwitchManager.Effect.Loading,
								new BattleTutorialPreTask(questId));
							});
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 1 && this.currentOrder < 170)
				{
					// After the status request, the first summon menu opens on the area
					// controller, if one exists.
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.FirstNormalSummonStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							var areaController = GameObject.FindObjectOfType<AreaPageController>();
							if( areaController != null ) {
								areaController.ShowFirstSummonMenu();
							}
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 1 && this.currentOrder < 172)
				{
					// Adds the overlay page for ppt 208 and switches the summon page camera on.
					TutorialManager.ppt_id = 208;
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page",
					                                                 PageSwitchManager.Effect.None,
					                                                 PageSwitchManager.LoadType.Additional,
					                                                 null,
					                                                 null);

					var summonTop = GameObject.FindObjectOfType<SummonTopPageController>();
					if( summonTop != null ) {
						summonTop.EnableCamera();
					}
				}
				else if (SerifId == 1 && this.currentOrder < 173)
				{
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.step = 15;	//サマラン時と同じステップにしてチュートリアル送信時古いデータを送らないようにする
					TutorialManager.order = 173;
					Singleton<PageSwitchManager>.Instance.SwitchPage("area_page",
					                                                 PageSwitchManager.Effect.Loading,
					                                                 PageSwitchManager.LoadType.Clean,
					                                                 new AreaPagePretask(1, 1, false),
					                                                 null);
				}
				else if (SerifId == 1 && this.currentOrder < 174)
				{
					// Closes over the area page, switches its camera on and stores order 174.
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					GameObject areaPage = GameObject.Find("AreaPageController");
					if (areaPage != null)
					{
						areaPage.GetComponent<AreaPageController>().SetMainCameraEnable(true);
					}
					TutorialManager.order = 174;
				}
				else if (SerifId == 1 && this.currentOrder < 175)
				{
					// Same as the previous branch but stores order 175.
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					GameObject areaPage = GameObject.Find("AreaPageController");
					if (areaPage != null)
					{
						areaPage.GetComponent<AreaPageController>().SetMainCameraEnable(true);
					}
					TutorialManager.order = 175;
				}
				//Serif 176が抜けているのは意図的です。
				else if (SerifId == 1 && this.currentOrder < 178)
				{
					// Stores order 178 and ppt 222 and switches the friend select camera on.
					TutorialManager.order = 178;
					TutorialManager.ppt_id = 222;
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					var selectPage = GameObject.FindObjectOfType<FriendSelectPageController>();
					if( selectPage != null ) {
						selectPage.EnableCamera();
					}
				}
				else if (SerifId == 1 && this.currentOrder < 180)
				{
					// Order ends at 181, because the increment runs after the overlay switch is
					// requested with order 180.
					TutorialManager.order = 180;
					TutorialManager.ppt_id = 225;
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page",
					                                                 PageSwitchManager.Effect.None,
					                                                 PageSwitchManager.LoadType.Additional,
					                                                 null,
					                                                 null);
					TutorialManager.order++;
				}
				else if (SerifId == 1 && this.currentOrder < 183)
				{
					//184はメイン画面に行ってから再生させる
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					// The overlay switch waits 1 second, while order 183 is stored at once.
					Singleton<CoroutineUtility>.Instance.WaitAndExecute(1.0f, delegate {
						Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page",
						                                                 PageSwitchManager.Effect.None,
						                                                 PageSwitchManager.LoadType.Additional,
						                                                 null,
						                                                 null);
					});
					TutorialManager.order = 183;
				}
				else if (SerifId == 1 && this.currentOrder < 186)
				{
					TutorialManager.order = 186;
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.order = 45;
					GameObject areaPage = GameObject.Find("AreaPageController");
					if (areaPage != null)
					{
						areaPage.GetComponent<AreaPageController>().SetMainCameraEnable(true);
					}
				}
				else if (SerifId == 1 && this.currentOrder < 194) {
					// Sets ppt 245 through SetTutorialPptId and adds the overlay page.
					TutorialManager.SetTutorialPptId(245);
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page",
					                                                 PageSwitchManager.Effect.None,
					                                                 PageSwitchManager.LoadType.Additional,
					                                                 null,
					                                                 null);
				}
				else if (SerifId == 1 && this.currentOrder < 195) {
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					// Sets ppt 247 and adds the overlay page.
					TutorialManager.SetTutorialPptId(247);
					Singleton<PageSwitchManager>.Instance.SwitchPage("tutorial_overlay_page",
					                                                 PageSwitchManager.Effect.None,
					                                                 PageSwitchManager.LoadType.Additional,
					                                                 null,
					                                                 null);
				}
				else if (SerifId == 1 && this.currentOrder < 199)
				{
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);

					// Records SecondQuestStart, then opens the area page at 1, 1.
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.SecondQuestStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageSwitchManager>.Instance.SwitchPage("area_page",
							                                             PageSwitchManager.Effect.Loading,
							                                             PageSwitchManager.LoadType.Normal,
							                                             new AreaPagePretask(1, 1, false),
							                                             null);
						}, PageSwitchManager.Effect.None);
					});

				}

				#region SerifId ID 10001 - 10032
				else if (SerifId == 10001)
				{
					// Each odd id from 10001 to 10031 records its own battle-start status, and
					// after the request it closes this page and enters the battle scene.
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.SecondQuestStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10003)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step22_23BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10005)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step24_26BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10007)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step27_29BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10009)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step30_32BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10011)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step33_34BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10013)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step35_37BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10015)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step38_40BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10017)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step42_44BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10019)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step45_47BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10021)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step48_50BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10023)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step51_52BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10025)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step53_55BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10027)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step56_58BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10029)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step59_61BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10031)
				{
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step62_64BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							PageSwitchUtility.GotoBattleScene();
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10002)
				{
					// Records ReleaseFirstMapEnd, then opens the quest selection page in the
					// current scene with pretask arguments 4, false and 0.
					disableUserClick();
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.ReleaseFirstMapEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							Singleton<PageSwitchManager>.Instance.SwitchPage("quest_selection_page",
							                                                 PageSwitchManager.Effect.Loading,
							                                                 PageSwitchManager.LoadType.Clean,
							                                                 new QuestSelectionPagePretask(4, false, 0),
							                                                 null);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10004)
				{
					// Each even id from 10004 to 10028 records its battle-end status, then loads
					// main_scene on quest selection. The proxy queues the quest selection pretask,
					// built from the selected area and quest, before the home pretask.
					disableUserClick();
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.ReleaseFirstMapEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							var proxy = new CommonPretaskProxy();
							var selectedModel = BattleSelectedModel.Get();
							proxy.AddPreTask(new QuestSelectionPagePretask(selectedModel.areaId, true, selectedModel.questId));
							proxy.AddPreTask(new HomePagePretask(true));
							Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene",
							                                                  "quest_selection_page",
							                                                  PageSwitchManager.Effect.Loading,
							                                                  proxy);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10006)
				{
					disableUserClick();					
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step24_26BattleEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							var proxy = new CommonPretaskProxy();
							var selectedModel = BattleSelectedModel.Get();
							proxy.AddPreTask(new QuestSelectionPagePretask(selectedModel.areaId, true, selectedModel.questId));
							proxy.AddPreTask(new HomePagePretask(true));
							Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene",
							                                                  "quest_selection_page",
							                                                  PageSwitchManager.Effect.Loading,
							                                                  proxy);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10008)
				{
					disableUserClick();
					// Unlike its neighbours, this branch hides the page before the request rather
					// than in the callback.
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step27_29BattleEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							var proxy = new CommonPretaskProxy();
							var selectedModel = BattleSelectedModel.Get();
							proxy.AddPreTask(new QuestSelectionPagePretask(selectedModel.areaId, true, selectedModel.questId));
							proxy.AddPreTask(new HomePagePretask(true));
							Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene",
							                                                  "quest_selection_page",
							                                                  PageSwitchManager.Effect.Loading,
							                                                  proxy);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10010)
				{
					disableUserClick();
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step30_32BattleEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							var proxy = new CommonPretaskProxy();
							var selectedModel = BattleSelectedModel.Get();
							proxy.AddPreTask(new QuestSelectionPagePretask(selectedModel.areaId, true, selectedModel.questId));
							proxy.AddPreTask(new HomePagePretask(true));
							Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene",
							                                                  "quest_selection_page",
							                                                  PageSwitchManager.Effect.Loading,
							                                                  proxy);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10012)
				{
					disableUserClick();
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step33_34BattleEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							var proxy = new CommonPretaskProxy();
							var selectedModel = BattleSelectedModel.Get();
							proxy.AddPreTask(new QuestSelectionPagePretask(selectedModel.areaId, true, selectedModel.questId));
							proxy.AddPreTask(new HomePagePretask(true));
							Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene",
							                                                  "quest_selection_page",
							                                                  PageSwitchManager.Effect.Loading,
							                                                  proxy);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10014)
				{
					disableUserClick();
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step35_37BattleEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							var proxy = new CommonPretaskProxy();
							var selectedModel = BattleSelectedModel.Get();
							proxy.AddPreTask(new QuestSelectionPagePretask(selectedModel.areaId, true, selectedModel.questId));
							proxy.AddPreTask(new HomePagePretask(true));
							Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene",
							                                                  "quest_selection_page",
							                                                  PageSwitchManager.Effect.Loading,
							                                                  proxy);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10016)
				{
					disableUserClick();
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step38_40BattleEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							var proxy = new CommonPretaskProxy();
							var selectedModel = BattleSelectedModel.Get();
							proxy.AddPreTask(new QuestSelectionPagePretask(selectedModel.areaId, true, selectedModel.questId));
							proxy.AddPreTask(new HomePagePretask(true));
							Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene",
							                                                  "quest_selection_page",
							                                                  PageSwitchManager.Effect.Loading,
							                                                  proxy);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10018)
				{
					disableUserClick();
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step42_44BattleEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							var proxy = new CommonPretaskProxy();

							var selectedModel = BattleSelectedModel.Get();
							proxy.AddPreTask(new QuestSelectionPagePretask(selectedModel.areaId, true, selectedModel.questId));
							proxy.AddPreTask(new HomePagePretask(true));
							Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene",
							                                                  "quest_selection_page",
							                                                  PageSwitchManager.Effect.Loading,
							                                                  proxy);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10020)
				{
					disableUserClick();
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step45_47BattleEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							var proxy = new CommonPretaskProxy();
							var selectedModel = BattleSelectedModel.Get();
							proxy.AddPreTask(new QuestSelectionPagePretask(selectedModel.areaId, true, selectedModel.questId));
							proxy.AddPreTask(new HomePagePretask(true));
							Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene",
							                                                  "quest_selection_page",
							                                                  PageSwitchManager.Effect.Loading,
							                                                  proxy);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10022)
				{
					disableUserClick();
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step48_50BattleEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							var proxy = new CommonPretaskProxy();
							var selectedModel = BattleSelectedModel.Get();
							proxy.AddPreTask(new QuestSelectionPagePretask(selectedModel.areaId, true, selectedModel.questId));
							proxy.AddPreTask(new HomePagePretask(true));
							Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene",
							                                                  "quest_selection_page",
							                                                  PageSwitchManager.Effect.Loading,
							                                                  proxy);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10024)
				{
					disableUserClick();
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step51_52BattleEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							var proxy = new CommonPretaskProxy();

							var selectedModel = BattleSelectedModel.Get();
							proxy.AddPreTask(new QuestSelectionPagePretask(selectedModel.areaId, true, selectedModel.questId));
							proxy.AddPreTask(new HomePagePretask(true));
							Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene",
							                                                  "quest_selection_page",
							                                                  PageSwitchManager.Effect.Loading,
							                                                  proxy);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10026)
				{
					disableUserClick();
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step53_55BattleEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							var proxy = new CommonPretaskProxy();
							var selectedModel = BattleSelectedModel.Get();
							proxy.AddPreTask(new QuestSelectionPagePretask(selectedModel.areaId, true, selectedModel.questId));
							proxy.AddPreTask(new HomePagePretask(true));
							Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene",
							                                                  "quest_selection_page",
							                                                  PageSwitchManager.Effect.Loading,
							                                                  proxy);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10028)
				{
					disableUserClick();
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step56_58BattleEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							var proxy = new CommonPretaskProxy();
							var selectedModel = BattleSelectedModel.Get();
							proxy.AddPreTask(new QuestSelectionPagePretask(selectedModel.areaId, true, selectedModel.questId));
							proxy.AddPreTask(new HomePagePretask(true));
							Singleton<PageSwitchManager>.Instance.SwitchScene("main_scene",
							                                                  "quest_selection_page",
							                                                  PageSwitchManager.Effect.Loading,
							                                                  proxy);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10030)
				{
					//1戦目終了
					disableUserClick();
					// Inside the tutorial, serif 10030 follows the same path as the non-tutorial
					// branch above: field 2, world 0 on the area page.
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.Step62_64BattleStart, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							bsm = BattleSelectedModel.Get();
							bsm.fieldId = 2;
							bsm.worldId = 0;
							Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
							Singleton<PageSwitchManager>.Instance.SwitchPage("area_page",
							                                                 PageSwitchManager.Effect.Loading,
							                                                 PageSwitchManager.LoadType.Normal,
							                                                 new AreaPagePretask(2, 0, false),
							                                                 null);
						}, PageSwitchManager.Effect.None);
					});
				}
				else if (SerifId == 10032) {
					// Records LastStepEnd, then opens the home page.
					disableUserClick();
					
					Singleton<PageLoader>.Instance.SetPageActive("conversation_page", false);
					TutorialManager.SetTutorialStatus (TutorialManager.TutorialStatus.LastStepEnd, delegate(APIRequestBase api) {
						Singleton<BasicConnectionUtility>.Instance.StartConnection (api, delegate {
							Singleton<PageSwitchManager>.Instance.SwitchPage("home_page",
							                                                 PageSwitchManager.Effect.Loading,
							                                                 PageSwitchManager.LoadType.Clean,
							                                                 new HomePagePretask(true),
							                                                 null);
						}, PageSwitchManager.Effect.None);
					});
				}
				#endregion
				else
				{
					// Any other id keeps input blocked and switches to the blank conversation
					// page.
					disableUserClick();
					Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_blank_page",
									                                PageSwitchManager.Effect.Loading,
									                                PageSwitchManager.LoadType.Normal,
									                                null,
									                                null);
				}
			}
		}
		// The first GoNext after the title card fades the three character panels in from 0 to 1
		// over 1 s and shows the skip button only when OnEnable allowed it.
		if (showStory) {
			showStory = false;
			FadePanel(conversationLeftPanel, 0, 1, 0, 1);
			conversationLeftPanel.SetActive(true);
			FadePanel(conversationMiddlePanel, 0, 1, 0, 1);
			conversationMiddlePanel.SetActive(true);
			FadePanel(conversationRightPanel, 0, 1, 0, 1);
			conversationRightPanel.SetActive(true);

			if (mustShowSkipButton) {
				SkipButton.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// The name "no image" hides both backgrounds and "transparent" shows only the transparent one.
	/// Any other name loads a jpg from the background folder; a missing texture hides the
	/// background and logs a warning.
	/// </summary>
	void setBackground(string bgImage)
	{
		if (string.Equals(bgImage, "no image"))
		{
			TransparentTextureBG.gameObject.SetActive(false);
			TextureBG.gameObject.SetActive(false);
			return;
		}
		
		if (string.Equals(bgImage, "transparent"))
		{
			TextureBG.gameObject.SetActive(false);
			TransparentTextureBG.gameObject.SetActive(true);
			return;
		}
		
		TransparentTextureBG.gameObject.SetActive(false);
		// The texture name comes from detailModel, which every caller in this class also passes as
		// bgImage.
		Texture2D texture = LoadBackgroundTexture(detailModel.backgroundImg);
		if (texture == null)
		{
			TextureBG.gameObject.SetActive(false);
			Debug.LogWarning("setBackground Texture not found " + TextureBG);
			return;
		}
		
		TextureBG.gameObject.SetActive(true);
		TextureBG.mainTexture = texture;
	}
	
	/// <summary>
	/// Middle slot: shows either an item image on TextureCharacterMat or a character like
	/// DisplayACharacter. A status of 0 hides the body, face and item textures.
	/// </summary>
	void DisplayACharacterOrMaterial(int status, int action, UITexture TextureCharacter, UITexture FaceCharacter, UITexture TextureCharacterMat, string characterImg, string faceImg, bool rotate)
	{
		
		if (status == 0)
		{
			TextureCharacterMat.enabled = false;
			TextureCharacter.enabled = false;
			FaceCharacter.enabled = false;
			return;
		}
		Texture2D texture;
		if (characterImg.StartsWith("materia_"))
		{
			// The name is cut after its first underscore: "materia_abc" has the underscore at
			// index 7, so "abc" is loaded from item/material.
			int _ = characterImg.IndexOf("_");
			texture = LoadMateriaTexture(characterImg.Substring(_ + 1));
			if (texture == null)
			{
				TextureCharacter.enabled = false;
				Debug.LogWarning("DisplayACharacter Texture not found " + characterImg);
				return;
			}
			
			// An item is drawn at the pixel size of its texture, in place of the character
			// texture.
			TextureCharacterMat.mainTexture = texture;
			TextureCharacterMat.width = texture.width;
			TextureCharacterMat.height = texture.height;
			TextureCharacterMat.enabled = true;
			TextureCharacter.enabled = false;
		}
		else if (characterImg.StartsWith("evolutionmaterial_"))
		{
			int _ = characterImg.IndexOf("_");
			Debug.Log("DisplayACharacter " + characterImg.Substring(_+1));
			texture = LoadEvolutionMaterialTexture(characterImg.Substring(_ + 1));
			if (texture == null)
			{
				TextureCharacter.enabled = false;
				Debug.LogWarning("DisplayACharacter Texture not found " + characterImg);
				return;
			}
			
			TextureCharacterMat.mainTexture = texture;
			TextureCharacterMat.width = texture.width;
			TextureCharacterMat.height = texture.height;
			TextureCharacterMat.enabled = true;
			TextureCharacter.enabled = false;
		}
		else if (characterImg.StartsWith("pentagram_"))
		{
			int _ = characterImg.IndexOf("_");
			Debug.Log("DisplayACharacter " + characterImg.Substring(_+1));
			texture = LoadPentagramTexture(characterImg.Substring(_ + 1));
			if (texture == null)
			{
				TextureCharacter.enabled = false;
				Debug.LogWarning("DisplayACharacter Texture not found " + characterImg);
				return;
			}
			
			TextureCharacterMat.mainTexture = texture;
			TextureCharacterMat.width = texture.width;
			TextureCharacterMat.height = texture.height;
			TextureCharacterMat.enabled = true;
			TextureCharacter.enabled = false;
		}
		else
		{
			texture = LoadCharacterTexture(characterImg);
			if (texture == null)
			{
				TextureCharacter.enabled = false;
				Debug.LogWarning("DisplayACharacter Texture not found " + characterImg);
				return;
			}
			
			TextureCharacterMat.enabled = false;
			// Status 1 tweens the body to white and any other non-zero status tweens it to
			// BackColor.
			setCharacterLight(TextureCharacter.gameObject, (status == 1) ? true : false);
			TextureCharacter.mainTexture = texture;
			TextureCharacter.enabled = true;
			
			texture = LoadCharacterFace(faceImg);
			if (texture == null)
			{
				FaceCharacter.enabled = false;
			}
			else
			{
				FaceCharacter.mainTexture = texture;
				FaceCharacter.mainTexture.wrapMode = TextureWrapMode.Clamp;
				FaceCharacter.enabled = true;
			}
			
			if (rotate)
			{
				TextureCharacter.gameObject.transform.rotation = Quaternion.Euler(0, 180, 0);
			}
			else
			{
				TextureCharacter.gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
			}
			
			if (action != 0)
			{
				// Actions here always use character code 3, the middle emotion slot.
				DoAnAction(TextureCharacter.gameObject, action, 3);
			}
		}
	}
	
	/// <summary>
	/// Action 5 shakes the character, and 7 to 10 launch an emotion prefab; any other code does
	/// nothing.
	/// </summary>
	void DoAnAction(GameObject go, int action, int characterCode)
	{
		switch(action)
		{
		case 5:
			// The third argument is iTween's time, so the shake lasts characterVibrationSpeed
			// seconds (1.5 by default) with the given x and y amplitude.
			iTween.ShakePosition(go, new Vector3(characterVibrationCoordinate.x, characterVibrationCoordinate.y, 0), characterVibrationSpeed);
			break;
		case 8:
			LaunchEmotionPrefab(angryEmotion, characterCode, 8); 
			break;
		case 7:
			LaunchEmotionPrefab(funEmotion, characterCode, 7);
			break;
		case 9:
			LaunchEmotionPrefab(sweatEmotion, characterCode, 9);
			break;
		case 10:
			LaunchEmotionPrefab(negativeEmotion, characterCode, 10);
			break;
		}
	}

	/// <summary>
	/// Emotion offset for character codes 1, 3 and 4; any other code, including the behind slots 2
	/// and 5, gets zero.
	/// </summary>
	Vector3 GetAngryEmotionPosition(int characterCode){
		switch(characterCode){
		case 1:
			return LeftCharacterAngryPosition;
		case 3:
			return MiddleCharacterAngryPosition;
		case 4:
			return RightCharacterAngryPosition;
		}
		return Vector3.zero;
	}
	
	Vector3 GetFunEmotionPosition(int characterCode){
		switch(characterCode){
		case 1:
			return LeftCharacterFunPosition;
		case 3:
			return MiddleCharacterFunPosition;
		case 4:
			return RightCharacterFunPosition;
		}
		return Vector3.zero;
	}
	
	Vector3 GetSweatEmotionPosition(int characterCode){
		switch(characterCode){
		case 1:
			return LeftCharacterSweatPosition;
		case 3:
			return MiddleCharacterSweatPosition;
		case 4:
			return RightCharacterSweatPosition;
		}
		return Vector3.zero;
	}
	
	Vector3 GetNegativeEmotionPosition(int characterCode){
		switch(characterCode){
		case 1:
			return LeftCharacterNegativePosition;
		case 3:
			return MiddleCharacterNegativePosition;
		case 4:
			return RightCharacterNegativePosition;
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// Picks the offset table by emotion code, using the same codes as DoAnAction; unknown codes
	/// give zero.
	/// </summary>
	Vector3 GetEmotionPosition(int characterCode, int emotionCode){
		switch(emotionCode){
		case 8:
			return GetAngryEmotionPosition(characterCode);
		case 7:
			return GetFunEmotionPosition(characterCode);
		case 9:
			return GetSweatEmotionPosition(characterCode);
		case 10:
			return GetNegativeEmotionPosition(characterCode);
		}
		return Vector3.zero;
	}
	
	/// <summary>
	/// Spawns the emotion under its slot parent, moves that parent to the configured offset and
	/// scales the instance. It stores the instance for StopEmotion and returns it, or returns null
	/// for codes other than 1, 3 and 4, so the behind slots show no emotion.
	/// </summary>
	GameObject LaunchEmotionPrefab(GameObject emotion, int characterCode, int emotionCode){
		GameObject temp = null;
		switch(characterCode){
		case 1:
			temp = Instantiate(emotion, Vector3.zero, Quaternion.identity) as GameObject;
			temp.transform.parent = LeftCharacterEmotionParent.transform;
			LeftCharacterEmotionParent.transform.localPosition = GetEmotionPosition(characterCode, emotionCode);
			temp.transform.localScale = new Vector3(emotionScale,emotionScale,emotionScale);
			LeftCharacterEmotion = temp;
			break;
		case 3:
			temp = Instantiate(emotion, Vector3.zero, Quaternion.identity) as GameObject;
			temp.transform.parent = MiddleCharacterEmotionParent.transform;
			MiddleCharacterEmotionParent.transform.localPosition = GetEmotionPosition(characterCode, emotionCode);
			temp.transform.localScale = new Vector3(emotionScale,emotionScale,emotionScale);
			MiddleCharacterEmotion = temp;
			break;
		case 4:
			temp = Instantiate(emotion, Vector3.zero, Quaternion.identity) as GameObject;
			temp.transform.parent = RightCharacterEmotionParent.transform;
			RightCharacterEmotionParent.transform.localPosition = GetEmotionPosition(characterCode, emotionCode);
			// The right slot flips the icon horizontally (x scale -1) except for fun (7), and it
			// places the instance exactly on its parent.
			int x = (emotionCode == 7)?1:-1;
			temp.transform.localScale = new Vector3(emotionScale*x,emotionScale,emotionScale);
			temp.transform.localPosition = Vector3.zero;
			RightCharacterEmotion = temp;
			break;
		}
		return temp;
	}
	
	/// <summary>
	/// Shows one side character: a status of 0 hides body and face; a missing body texture hides
	/// the body and logs a warning. The face is shown only if its image loads, rotate mirrors the
	/// body 180 degrees around Y, and a non-zero action runs with this slot's character code.
	/// </summary>
	void DisplayACharacter(int status, int action, UITexture TextureCharacter, UITexture FaceCharacter, string characterImg, string faceImg, bool rotate, int characterCode)
	{
		
		if (status == 0)
		{		
			TextureCharacter.enabled = false;
			FaceCharacter.enabled = false;
			return;
		}
		
		Texture2D texture = LoadCharacterTexture(characterImg);
		if (texture == null)
		{
			TextureCharacter.enabled = false;
			Debug.LogWarning("DisplayACharacter Texture not found " + characterImg);
			return;
		}
		
		setCharacterLight(TextureCharacter.gameObject, (status == 1) ? true : false);
		TextureCharacter.mainTexture = texture;
		TextureCharacter.enabled = true;
		
		texture = LoadCharacterFace(faceImg);
		if (texture == null)
		{
			FaceCharacter.enabled = false;
		}
		else
		{
			FaceCharacter.mainTexture = texture;
			FaceCharacter.mainTexture.wrapMode = TextureWrapMode.Clamp;
			FaceCharacter.enabled = true;
		}
		
		if (rotate)
		{
			TextureCharacter.gameObject.transform.rotation = Quaternion.Euler(0, 180, 0);
		}
		else
		{
			TextureCharacter.gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		
		if (action != 0)
		{
			DoAnAction(TextureCharacter.gameObject, action, characterCode);
		}
	}
	
	/// <summary>
	/// An empty name leaves the current BGM playing; otherwise the clip comes from the "bgm"
	/// bundle, and nothing changes if it is missing.
	/// </summary>
	void PlayBGM(string bgm)
	{
		if (!string.IsNullOrEmpty(bgm))
		{
			AudioClip temp = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", bgm);
			if (temp != null)
			{
				Singleton<SoundManager>.Instance.PlayBGM(temp, true, true);
			}
		}
	}
	
	/// <summary>
	/// GoNext passes false here, so sound effects do not stop the voice started just before; clips
	/// come from "story_se", and a missing one is only logged.
	/// </summary>
	void PlaySE(string se, bool mustStop)
	{
		if (mustStop)
		{
			Singleton<SoundManager>.Instance.StopSE();
		}
		if (!string.IsNullOrEmpty(se))
		{
			AudioClip audioClip = AssetbundleListModel.getAssetBundle<AudioClip>("story_se", se);
			if (audioClip != null)
			{
				Singleton<SoundManager>.Instance.PlaySE(audioClip, 1.0f, false, false);
			}else {
				Debug.LogWarning("AudioClip " + se + " is null");
			}
		}
	}
	
	/// <summary>
	/// Voices play through the SE channel with the third flag set to true and come from
	/// "story_voice"; with mustStop true, anything already on that channel is stopped first.
	/// </summary>
	void PlayVoice(string voice, bool mustStop)
	{
		if (mustStop)
		{
			Singleton<SoundManager>.Instance.StopSE();
		}
		if (!string.IsNullOrEmpty(voice))
		{
			AudioClip audioClip = AssetbundleListModel.getAssetBundle<AudioClip>("story_voice", voice);
			if (audioClip != null)
			{
				Singleton<SoundManager>.Instance.PlaySE(audioClip, 1.0f, true, false);
			}else {
				Debug.LogWarning("AudioClip " + voice + " is null");
			}
		}
	}

	/// <summary>
	/// Picks white or BackColor and tweens to it with the duration already on the TweenColor; a
	/// character without that component keeps its colour.
	/// </summary>
	void setCharacterLight(GameObject chara, bool light)
	{
		TweenColor tween = chara.GetComponent<TweenColor>();
		if (tween != null)
		{
			if (light)
			{
				tween = TweenColor.Begin(chara, tween.duration, Color.white);
			}
			else
			{
				tween = TweenColor.Begin(chara, tween.duration, BackColor);
			}
		}
	}

	/// <summary>
	/// The code is shifted down by one. Codes 3 to 6 are fades: 3 is white to opaque, 4 black to
	/// opaque, 5 white to clear and 6 black to clear. Any other code indexes effects, so 1 is
	/// effects[0] and 8 shakes the background.
	/// </summary>
	void DisplayEffect(int effect, int position)
	{
		effect -= 1;
		if (2 <= effect && effect <= 5)
		{
			switch (effect)
			{
			case 3:
				this.effectObject = blackFadeEffect;
				this.FadeEffect(currentFadeIsFadeIn = false);
				break;
			case 5:
				this.effectObject = blackFadeEffect;
				this.FadeEffect(currentFadeIsFadeIn = true);
				break;
			case 2:
				this.effectObject = whiteFadeEffect;
				this.FadeEffect(currentFadeIsFadeIn = false);
				break;
			case 4:
				this.effectObject = whiteFadeEffect;
				this.FadeEffect(currentFadeIsFadeIn = true);
				break;
			}
		}
		else
		{
			// Codes beyond the effects array are ignored, and this check runs before the shake
			// test, so code 8 needs at least eight entries.
			if (effect >= effects.Length)
			{
				return;
			}
			
			if (effect == 7)
			{
				// As with the character shake, the last argument is the duration in seconds.
				iTween.ShakePosition(this.rootEffect, new Vector3(backgroundVibrationCoordinate.x, backgroundVibrationCoordinate.y, 0), backgroundVibrationSpeed);
				return;
			}
			
			// The effect is spawned at z -3 under panelEffect. Position 1 moves it to x -2.25 and
			// position 2 to x 2.25, and any other value leaves it centred.
			this.effectObject = Instantiate(this.effects[effect], new Vector3(0f, 0f, -3), Quaternion.identity) as GameObject;
			this.effectObject.transform.parent = this.panelEffect.transform;
			
			
			switch (position)
			{
			case 1:
				this.effectObject.transform.position = new Vector3(-2.25f, 0, -3);
				break;
			case 2:
				this.effectObject.transform.position = new Vector3(2.25f, 0, -3);
				break;
			}
			this.effectObject.SetActive(true);
			previousEffectWasFade = false;
		}
	}
	
	/// <summary>
	/// Blocks clicks, then runs the effect object's TweenAlpha for 1 s: fadein false goes from 0 to
	/// 1 (covering the screen) and true from 1 to 0. Without a TweenAlpha it returns with clicks
	/// still blocked and the fade flag unchanged.
	/// </summary>
	void FadeEffect(bool fadein)
	{
		disableUserClick();
		
		TweenAlpha itweenAlpha =  this.effectObject.GetComponent<TweenAlpha>();
		
		if (itweenAlpha == null)
		{
			return;
		}
		itweenAlpha.duration = 1;
		itweenAlpha = UITweener.Begin<TweenAlpha>(this.effectObject.gameObject, itweenAlpha.duration);
		
		if (fadein == false)
		{
			itweenAlpha.from = 0;
			itweenAlpha.to = 1;
		}
		else
		{
			itweenAlpha.from = 1;
			itweenAlpha.to = 0;
		}
		
		itweenAlpha.delay = 0;
		itweenAlpha.Play();
		this.effectObject.SetActive(true);
		previousEffectWasFade = true;
	}
	
	/// <summary>
	/// After a fade to opaque outside the title sequence, it advances as if the frame was clicked.
	/// It then reopens input and the skip collider, except for SerifId 1 heading to order 44, where
	/// GoNext is switching pages.
	/// </summary>
	public void OnFadeFinished() {
		Debug.Log("OnFadeFinished isfadein" + currentFadeIsFadeIn);
		if (!currentFadeIsFadeIn && !showStory)
		{
			this.OnFrameButtonClicked();
		}
		
		if (SerifId != 1 || nextOrder != 44)
		{
			enableUserClick();
			BoxCollider boxCollider = SkipButton.GetComponent<BoxCollider>();
			boxCollider.enabled = true;
		}

	}

	/// <summary>
	/// On success the user model is stored both in the database and here, so later lines get the
	/// player's name; on failure it logs the status, and names stay as placeholders.
	/// </summary>
	void OnReceiveUserInfo(UserDataRes res)
	{
		if ( res.header.IsSuccess() )
		{
			Singleton<DataBase>.Instance.SetModel<UserDataModel>(res.user);
			userData = res.user;

		}
		else
		{
			Debug.LogWarning("server error: [" + res.header.status + "]" + res.header.errorMessage);
		}
	}
	
	/// <summary>
	/// Stops iTween shakes on the five character textures and the background root, so a click cuts
	/// a running shake short.
	/// </summary>
	void StopAction()
	{
		iTween.Stop(this.TextureLeft.gameObject);
		iTween.Stop(this.TextureLeftBehind.gameObject);
		iTween.Stop(this.TextureCenter.gameObject);
		iTween.Stop(this.TextureRight.gameObject);
		iTween.Stop(this.TextureRightBehind.gameObject);
		iTween.Stop(this.rootEffect);
	}
	/// <summary>
	/// Destroys the three stored emotion instances and returns their parents to zero, so the next
	/// offset is applied from the origin.
	/// </summary>
	void StopEmotion(){
		Destroy(LeftCharacterEmotion);
		Destroy(MiddleCharacterEmotion);
		Destroy(RightCharacterEmotion);
		RightCharacterEmotionParent.transform.localPosition = LeftCharacterEmotionParent.transform.localPosition = MiddleCharacterEmotionParent.transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// forceDestroy removes a spawned particle effect for good. Without it the object is only
	/// hidden, which keeps the shared white and black fade objects usable for the next fade.
	/// </summary>
	void StopEffect(bool forceDestroy)
	{
		if (this.effectObject != null && forceDestroy)
		{
			this.effectObject.SetActive(false);
			Destroy(this.effectObject);
			this.effectObject = null;
		}
		else if (this.effectObject != null)
		{
			//This make blackscreen works
			this.effectObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Looks up the name plus ".jpg" in the background folder, for example "abc" becomes "abc.jpg",
	/// and returns null when the texture list has no entry.
	/// </summary>
	Texture2D LoadBackgroundTexture(string backgroundImg)
	{
		TextureModel temp = TextureListModel.GetTextureModel("background", backgroundImg + ".jpg");
		if (temp != null)
		{
			return temp.Texture;
		}
		return null;
	}
	
	/// <summary>
	/// Full-body character images are png files in unit/full; null when absent.
	/// </summary>
	Texture2D LoadCharacterTexture(string characterImg)
	{
		TextureModel temp = TextureListModel.GetTextureModel("unit/full", characterImg + ".png");
		if (temp != null)
		{
			return temp.Texture;
		}
		return null;
	}
	
	/// <summary>
	/// Face images are png files in unit/face; null when absent.
	/// </summary>
	Texture2D LoadCharacterFace(string faceImg)
	{
		TextureModel temp = TextureListModel.GetTextureModel("unit/face", faceImg + ".png");
		if (temp != null)
		{
			return temp.Texture;
		}
		return null;
	}
	
	/// <summary>
	/// Materia images are jpg files in item/material; null when absent.
	/// </summary>
	Texture2D LoadMateriaTexture(string materiaImg)
	{
		TextureModel temp = TextureListModel.GetTextureModel("item/material", materiaImg + ".jpg");
		if (temp != null)
		{
			return temp.Texture;
		}
		return null;
	}
	
	/// <summary>
	/// Evolution material images are jpg files in item/evolution/material; null when absent.
	/// </summary>
	Texture2D LoadEvolutionMaterialTexture(string evolutionMaterialImg)
	{
		TextureModel temp = TextureListModel.GetTextureModel("item/evolution/material", evolutionMaterialImg + ".jpg");
		if (temp != null)
		{
			return temp.Texture;
		}
		return null;
	}
	
	/// <summary>
	/// Pentagram images are png files in item/pentagram; null when absent.
	/// </summary>
	Texture2D LoadPentagramTexture(string pentaImg)
	{
		TextureModel temp = TextureListModel.GetTextureModel("item/pentagram", pentaImg + ".png");
		if (temp != null)
		{
			return temp.Texture;
		}
		return null;
	}
    #endregion

    /// <summary>
    /// Requests loading tips for the battle, loads the tip image from loading/tips in the
    /// background and then runs callback. If no model comes back, callback runs at once, so the
    /// battle switch happens either way once the queued request returns.
    /// </summary>
    void loadingTipsLoadTask(BattleType battleType, int questId, int questStep, Action callback)
	{
		GroupConnectionTask groupConnectionTask = new GroupConnectionTask();
		groupConnectionTask.AddRequestToServer<LoadingTipsRequest, LoadingTipsModel>
		(new Action<LoadingTipsModel>(delegate (LoadingTipsModel model)
		{
			if (model != null)
			{
				BackgroundLoader.AddTexture("loading/tips", model.imageName + ".jpg", true);
				BackgroundLoader.StartLoad(delegate
				{		
					callback();
				});
			}
			else
			{
				callback();
			}
		}), false).SetParam(battleType, questId, questStep);
		
		groupConnectionTask.Enqueue(PageSwitchManager.Effect.PretaskNone);
	}
}
