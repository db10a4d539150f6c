/*
 * Drives a tutorial overlay that points at parts of the screen for the current tutorial step id.
 * The constructor builds two tables: one maps a step id to a pointer placement and a highlight
 * rectangle, the other maps a step id to message text. SetOverlay reads both tables, picks the
 * center or top-right anchor, places and animates the arrow and hand, and shows or hides the
 * message box. OnEnable picks the step from TutorialManager, applies per-step layer, depth, camera
 * and position tweaks, then calls SetOverlay. Tapping the message runs OnInfoClicked, as a timer
 * does for one step; it advances TutorialManager.ppt_id and then either switches page or re-runs
 * OnEnable for the next step, while Update resizes the box and gates input each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialOverlayPageController : UIControllerBase
{
	/// <summary>
	/// Serializable so the InfoId array can be filled in the inspector.
	/// </summary>
	[Serializable]
	public class InfoIdContainer
	{
		public int PptId;

		public GameObject Info;
	}

	/// <summary>
	/// Two parts of this camera are toggled: the Camera itself (enabled, cullingMask) and its
	/// UICamera component, which decides whether taps on the overlay register.
	/// </summary>
	public Camera uiCamera;

	public GameObject PrefabRoot;

	/// <summary>
	/// Each anchor is expected to hold Panel/Arrow, Panel/Hand, Panel/Circle and Panel/Square,
	/// which setOverlay looks up by path.
	/// </summary>
	public Transform AnchorCenter;

	public Transform AnchorTopRight;

	/// <summary>
	/// Message box sprite; tapping it calls OnInfoClicked, and Update sizes it around Label.
	/// </summary>
	public UISprite Info;

	public UILabel Label;

	public InfoIdContainer[] InfoId;

	/// <summary>
	/// When set true, Update re-applies SetOverlay(PptId) once and clears the flag.
	/// </summary>
	public bool reset;

	/// <summary>
	/// Step id last applied by OnEnable.
	/// </summary>
	public int PptId;

	/// <summary>
	/// Cached by setOverlay from the active anchor; Update uses hand for step 9218.
	/// </summary>
	private GameObject arrow;

	private GameObject hand;

	private GameObject CompositionButton;

	private GameObject MenuButton;

	private GameObject MateriaButton;

	private UITexture target;

	/// <summary>
	/// Step id to pointer and highlight layout; a step with no entry hides both anchors.
	/// </summary>
	private Dictionary<int, OverlayInfo> OverlayInfoDic = new Dictionary<int, OverlayInfo>();

	/// <summary>
	/// Step id to message text; a step with no entry hides the message box.
	/// </summary>
	private Dictionary<int, string> InfoDic = new Dictionary<int, string>();

	/// <summary>
	/// setItemInfo compares item.rot.z against exact angles like these to choose the bob direction.
	/// </summary>
	private Vector3 RotaionZ180 = new Vector3(0f, 0f, 180f);

	private Vector3 RotaionZ90 = new Vector3(0f, 0f, 90f);

	private Vector3 RotaionZ270 = new Vector3(0f, 0f, 270f);

	private TutorialOverlayPageController()
	{
		// Each entry holds optional ItemInfo values (local position plus Euler rotation) for the
		// arrow and hand, and an optional RectInfo whose rect becomes the highlight texture's
		// uvRect. Some entries also carry an anchor side such as UIAnchor.Side.TopRight.
		OverlayInfoDic[71] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(180f, -70f), Vector3.zero), null);
		OverlayInfoDic[72] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-10f, 0f), Vector3.zero), null);
		OverlayInfoDic[187] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-390f, -100f), Vector3.zero), new OverlayInfo.RectInfo(new Rect(0.28f, 0.278f, 0.9f, 0.9f)), true);
		OverlayInfoDic[205] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(80f, -150f), Vector3.zero), new OverlayInfo.RectInfo(new Rect(-0.046f, 0.26f, 1f, 1f)));
		OverlayInfoDic[208] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-270f, -251f), RotaionZ180), null);
		OverlayInfoDic[212] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-370f, 200f), RotaionZ90), null);
		OverlayInfoDic[214] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(530f, -20f), Vector3.zero), new OverlayInfo.RectInfo(new Rect(-0.36f, 0.14f, 1f, 1f)), UIAnchor.Side.TopRight);
		OverlayInfoDic[219] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(0f, -250f), RotaionZ180), null);
		OverlayInfoDic[222] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(0f, 0f), RotaionZ180), null);
		OverlayInfoDic[225] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-50f, -310f), RotaionZ180), null);
		OverlayInfoDic[228] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-250f, -135f), Vector3.zero), new OverlayInfo.RectInfo(new Rect(0.16f, 0.25f, 1f, 1f)));
		OverlayInfoDic[229] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(235f, 0f), RotaionZ180), null);
		OverlayInfoDic[230] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(235f, -180f), RotaionZ180), null);
		OverlayInfoDic[231] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-70f, -170f), Vector3.zero), null);
		OverlayInfoDic[235] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-150f, -170f), RotaionZ90), null);
		// Step 236 reuses the very same OverlayInfo instance as 222, so both steps look identical.
		OverlayInfoDic[236] = OverlayInfoDic[222];
		OverlayInfoDic[237] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(140f, -265f), RotaionZ270), null);
		OverlayInfoDic[273] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-250f, -135f), Vector3.zero), new OverlayInfo.RectInfo(new Rect(0.16f, 0.25f, 1f, 1f)));
		OverlayInfoDic[274] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-370f, -215f), RotaionZ180), null);
		OverlayInfoDic[275] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(200f, -170f), Vector3.zero), null);
		OverlayInfoDic[300] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(280f, -170f), RotaionZ270), null);
		OverlayInfoDic[301] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(432f, 205f), RotaionZ180), null, UIAnchor.Side.TopRight);
		OverlayInfoDic[415] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-285f, 148f), RotaionZ180), null);
		OverlayInfoDic[416] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-230f, 140f), Vector3.zero), new OverlayInfo.RectInfo(new Rect(0.154f, 0.085f, 1f, 0.8f), false));
		// No pointer items and a zero-size rect: only the highlight texture is shown, with an
		// empty uvRect.
		OverlayInfoDic[418] = new OverlayInfo(null, null, new OverlayInfo.RectInfo(new Rect(0f, 0f, 0f, 0f)));
		OverlayInfoDic[419] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-380f, -120f), RotaionZ180), new OverlayInfo.RectInfo(new Rect(0.299f, 0.157f, 0.8f, 0.7f), false));
		OverlayInfoDic[420] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-375f, 0f), RotaionZ180), new OverlayInfo.RectInfo(new Rect(0.295f, -0.03f, 0.82f, 0.86f), false));
		OverlayInfoDic[421] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(140f, -240f), RotaionZ180), null);
		OverlayInfoDic[422] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(0f, -230f), RotaionZ180), null);
		OverlayInfoDic[423] = new OverlayInfo(null, null, new OverlayInfo.RectInfo(new Rect(0f, 0f, 0f, 0f)));
		OverlayInfoDic[9215] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(70f, 100f), Vector3.zero), null);
		OverlayInfoDic[9216] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(30f, 0f), RotaionZ180), null);
		OverlayInfoDic[9217] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(0f, 80f), RotaionZ180), null);
		OverlayInfoDic[9218] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-170f, -30f), RotaionZ180), null);
		OverlayInfoDic[9219] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-260f, 100f), Vector3.zero), null);
		OverlayInfoDic[9220] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-370f, 0f), RotaionZ180), null);
		OverlayInfoDic[9222] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(312f, 120f), RotaionZ180), null);
		OverlayInfoDic[319] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-250f, -135f), Vector3.zero), new OverlayInfo.RectInfo(new Rect(0.2f, 0.37f, 1f, 1f)));
		OverlayInfoDic[320] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(-170f, 0f), RotaionZ180), null);
		OverlayInfoDic[321] = new OverlayInfo(null, new OverlayInfo.ItemInfo(new Vector3(180f, -165f), Vector3.zero), null);
		OverlayInfoDic[331] = new OverlayInfo(new OverlayInfo.ItemInfo(new Vector3(-350f, -180f), RotaionZ90), null, new OverlayInfo.RectInfo(new Rect(0.18f, 0.21f, 0.9f, 0.9f)), true);
		OverlayInfoDic[332] = new OverlayInfo(new OverlayInfo.ItemInfo(new Vector3(10f, -70f), RotaionZ90), null, new OverlayInfo.RectInfo(new Rect(0.163f, 0.28f, 0.5f, 0.5f)), true);
		OverlayInfoDic[333] = new OverlayInfo(new OverlayInfo.ItemInfo(new Vector3(-200f, -180f), RotaionZ90), null, null);
		OverlayInfoDic[334] = new OverlayInfo(new OverlayInfo.ItemInfo(new Vector3(-200f, -180f), RotaionZ90), null, new OverlayInfo.RectInfo(new Rect(0.156f, 0.266f, 0.69f, 0.75f), false));
		OverlayInfoDic[335] = new OverlayInfo(null, null, new OverlayInfo.RectInfo(new Rect(0.15f, 0.28f, 0.7f, 0.7f)), true);
		// {0} becomes Environment.NewLine, and [FFFF00]...[-] is label color markup. Keys 336 and
		// 414 have text but no overlay entry, so for those steps the box shows while both anchors
		// are hidden.
		InfoDic[331] = string.Format("ここは[FFFF00]マップ画面[-]です。{0}マップ上の[FFFF00]宝箱[-]には召喚に必要な{0}「[FFFF00]召喚石[-]」が手に入ることがあります。", Environment.NewLine);
		InfoDic[332] = string.Format("また、各拠点では{0}ユニット固有のストーリーが発生します。", Environment.NewLine);
		InfoDic[334] = string.Format("例えば、「[FFFF00]王都アーレンヘイム[-]」で仲間の{0}「[FFFF00]ユニットクエスト[-]」が発生しているようです。{0}ユニットクエストをクリアするとその仲間が{0}「[FFFF00]新たなスキル[-]」を手に入れます。", Environment.NewLine);
		InfoDic[335] = string.Format("次のメインストーリーを進める場合は、{0}「[FFFF00]NEXT[-]」アイコンのついた拠点に向かいましょう。", Environment.NewLine);
		InfoDic[336] = string.Format("次のメインストーリーは「[FFFF00]シーマの森[-]」です。{0}宝箱をタップして、シーマの森に向かいましょう。", Environment.NewLine);
		InfoDic[414] = string.Format("マテリアシステム{0}が新たに解放されました。", Environment.NewLine);
		InfoDic[418] = string.Format("マテリアの一覧画面となります。{0}使用したいマテリアを選んで{0}ユニットを選びます", Environment.NewLine);
		InfoDic[423] = string.Format("マテリアを使用することで{0}「攻撃力・防御力・HPアップ」{0}「状態異常耐性アップ」など様々な効果を{0}付与が可能です。{0}ただし、マテリアは各ユニットに１つ{0}までしか使用できません。{0}再度使用した場合は新しく使用した{0}マテリアに上書きされます。{0}新しいマテリアを使用すると{0}古いマテリアは削除されてしまいます。", Environment.NewLine);
		InfoDic[9221] = string.Format("1パーティは自分のユニット4体とパートナー1体の{0}[FFFF00]最大5人[-]での編成となります。{0}また、画面のユニットをスライドすることで{0}[FFFF00]隊列の変更[-]が可能です。", Environment.NewLine);
	}

	private void Awake()
	{
		// Routes taps on the message box to OnInfoClicked.
		RegistUIButton(Info.gameObject, "OnInfoClicked", UIButtonMessage.Trigger.OnClick);
		// For step 335 input stays off here; OnEnable starts EnableClick, which turns it on after
		// 3 seconds.
		if (TutorialManager.ppt_id != 335)
		{
			uiCamera.gameObject.GetComponent<UICamera>().enabled = true;
		}
	}

	private void Update()
	{
		if (reset)
		{
			// Re-applies the layout for PptId, not for TutorialManager.ppt_id.
			SetOverlay(PptId);
			reset = false;
		}
		if (TutorialManager.ppt_id == 331 || TutorialManager.ppt_id == 335)
		{
			// Steps 331 and 335 hide the second child of the message box.
			if (Info.transform.GetChild(1) != null)
			{
				Info.transform.GetChild(1).gameObject.SetActive(false);
			}
		}
		else if (TutorialManager.ppt_id == 333)
		{
			// Step 333 hides both children and the sprite but keeps the GameObject active. The
			// final check below still disables input for 333, so this step waits for the timer
			// started in OnEnable.
			if (Info.transform.GetChild(0) != null)
			{
				Info.transform.GetChild(0).gameObject.SetActive(false);
			}
			if (Info.transform.GetChild(1) != null)
			{
				Info.transform.GetChild(1).gameObject.SetActive(false);
			}
			Info.enabled = false;
			Info.gameObject.SetActive(true);
		}
		else if (TutorialManager.ppt_id == 334)
		{
			if (Info.transform.GetChild(0) != null)
			{
				// Step 334 restores the first child and the sprite after 333 hid them.
				Info.transform.GetChild(0).gameObject.SetActive(true);
			}
			if (Info.transform.GetChild(1) != null)
			{
				Info.transform.GetChild(1).gameObject.SetActive(false);
			}
			Info.enabled = true;
		}
		else if (TutorialManager.ppt_id == 9221)
		{
			// Step 9221 pins its long multi-line text with a left pivot at x -432.
			Label.pivot = UIWidget.Pivot.Left;
			Label.transform.localPosition = new Vector3(-432f, 0f, 0f);
		}
		else if (TutorialManager.ppt_id == 9218)
		{
			// Moves the hand's parent hierarchy onto the front-effect layer. hand must already
			// have been cached by setOverlay.
			LayerManager.ChangeLayerRecursively(hand.transform.parent.gameObject.transform, Config.LAYER_FRONTEFFECT);
		}
		if (Info.gameObject.activeSelf && TutorialManager.ppt_id != 333)
		{
			// Adds 40 units of padding on each side: a 300x100 label gives a 380x180 box. Input is
			// enabled only while the box is visible and the step is not 333.
			Info.width = Label.width + 80;
			Info.height = Label.height + 80;
			uiCamera.GetComponent<UICamera>().enabled = true;
		}
		else
		{
			uiCamera.GetComponent<UICamera>().enabled = false;
		}
	}

	private void OnEnable()
	{
		// Runs on every enable and again through Reset. Step-specific tweaks come first; the final
		// SetOverlay call applies the tables.
		SetAtlasTexture();
		if (TutorialManager.ppt_id == 235 || TutorialManager.ppt_id == 300)
		{
			// For steps 235 and 300 the hand is pushed behind (depth -2), and the first child
			// panel, if it has a UIPanel, gets depth 1.
			AnchorCenter.Find("Panel/Hand").gameObject.GetComponent<UISprite>().depth = -2;
		}
		if (TutorialManager.ppt_id == 235 || TutorialManager.ppt_id == 300)
		{
			if (AnchorCenter.GetChild(0) != null && AnchorCenter.GetChild(0).GetComponent<UIPanel>() != null)
			{
				AnchorCenter.GetChild(0).GetComponent<UIPanel>().depth = 1;
			}
		}
		if (TutorialManager.ppt_id == 333)
		{
			uiCamera.GetComponent<UICamera>().enabled = false;
			// Step 333 takes no input and advances itself after 2 seconds.
			StartCoroutine(TutorialOverlayNextStep());
		}
		if (TutorialManager.ppt_id == 331 || TutorialManager.ppt_id == 335 || TutorialManager.ppt_id == 336)
		{
			// Limits rendering to the FRONT2D and DEFAULT layers for these map steps.
			uiCamera.GetComponent<Camera>().cullingMask = 1 << Config.LAYER_FRONT2D | 1 << Config.LAYER_DEFAULT;
		}
		if (TutorialManager.ppt_id == 331)
		{
			// Vertical offset of the message box per step; every other step centers it at the
			// origin.
			Info.transform.localPosition = new Vector3(0f, 75f, 0f);
		}
		else if (TutorialManager.ppt_id == 332)
		{
			Info.transform.localPosition = new Vector3(0f, 130f, 0f);
		}
		else if (TutorialManager.ppt_id == 333 || TutorialManager.ppt_id == 334)
		{
			Info.transform.localPosition = new Vector3(0f, 100f, 0f);
		}
		else if (TutorialManager.ppt_id == 335 || TutorialManager.ppt_id == 336)
		{
			Info.transform.localPosition = new Vector3(0f, 125f, 0f);
			StartCoroutine(EnableClick());
		}
		else
		{
			Info.transform.localPosition = new Vector3(0f, 0f, 0f);
		}
		if (TutorialManager.ppt_id == 205 || TutorialManager.ppt_id == 212)
		{
			// Moves the center panel onto the footer menu layer for steps 205 and 212.
			AnchorCenter.Find("Panel").gameObject.layer = Config.LAYER_FOOTERMENU;
		}
		if (TutorialManager.ppt_id == 421)
		{
			// Step 421 shows neither the hand nor the square highlight.
			AnchorCenter.Find("Panel/Hand").gameObject.SetActive(false);
			AnchorCenter.Find("Panel/Square").gameObject.SetActive(false);
		}
		if (TutorialManager.ppt_id == 9217)
		{
			AnchorCenter.Find("Panel").gameObject.layer = Config.LAYER_FRONT2D;
		}
		if (TutorialManager.showingPpt != -1)
		{
			// A non -1 showingPpt walks a sequence. With showingPpt 9215, the overlay for 9215 is
			// shown, PptId becomes 9215, and showingPpt becomes 9216 for the next enable.
			int ppt_id2 = PptId = TutorialManager.showingPpt;
			TutorialOverlayPageController tutorialOverlayPageController = this;
			int showingPpt = TutorialManager.showingPpt;
			TutorialManager.showingPpt = showingPpt + 1;
			tutorialOverlayPageController.SetOverlay(ppt_id2);
		}
		else
		{
			// Otherwise the overlay follows the current step and records it in PptId.
			SetOverlay(PptId = TutorialManager.ppt_id);
		}
	}

	private IEnumerator EnableClick()
	{
		yield return new WaitForSeconds(3f);
		uiCamera.gameObject.GetComponent<UICamera>().enabled = true;
	}

	private IEnumerator TutorialOverlayNextStep()
	{
		yield return new WaitForSeconds(2f);
		// ppt_id goes from 333 to 334, which then runs Reset for the next step.
		OnInfoClicked();
	}

	public void HandActiveFalse()
	{
		AnchorCenter.Find("Panel/Hand").gameObject.SetActive(false);
	}

	public void Reset()
	{
		// Re-running OnEnable also restarts its coroutines and, when showingPpt is not -1,
		// advances it again.
		OnEnable();
	}

	public void SetOverlay(int ppt_id)
	{
		OverlayInfo value;
		// A missing key leaves value null, which hides both anchors.
		OverlayInfoDic.TryGetValue(ppt_id, out value);
		if (value != null)
		{
			setOverlay(value);
		}
		else
		{
			AnchorCenter.gameObject.SetActive(false);
			AnchorTopRight.gameObject.SetActive(false);
		}
		// Buttons are looked up by GameObject name on every call and their colliders re-enabled.
		// The composition and menu buttons are skipped at tutorial step 14; Button12 is not.
		CompositionButton = GameObject.Find("Sprite_btn_enhance");
		if (TutorialManager.step != 14 && CompositionButton != null)
		{
			CompositionButton.GetComponent<BoxCollider>().enabled = true;
		}
		MateriaButton = GameObject.Find("Button12");
		if (MateriaButton != null)
		{
			MateriaButton.GetComponent<BoxCollider>().enabled = true;
		}
		string value2;
		InfoDic.TryGetValue(ppt_id, out value2);
		// Null or empty text hides the box.
		if (!string.IsNullOrEmpty(value2))
		{
			Info.gameObject.SetActive(true);
			Label.text = value2;
		}
		else
		{
			Info.gameObject.SetActive(false);
			MenuButton = GameObject.Find("Sprite_btn_menu");
			if (TutorialManager.step != 14 && MenuButton != null)
			{
				MenuButton.GetComponent<BoxCollider>().enabled = true;
			}
		}
	}

	private void setOverlay(OverlayInfo overlay)
	{
		// Starts at AnchorCenter so that, for any other side, the child lookups below still work
		// on the center anchor even though both anchors are hidden.
		Transform anchor = AnchorCenter;
		switch (overlay.Side)
		{
			case UIAnchor.Side.Center:
				anchor = AnchorCenter;
				AnchorCenter.gameObject.SetActive(true);
				AnchorTopRight.gameObject.SetActive(false);
				break;
			case UIAnchor.Side.TopRight:
				anchor = AnchorTopRight;
				AnchorCenter.gameObject.SetActive(false);
				AnchorTopRight.gameObject.SetActive(true);
				break;
			default:
				AnchorCenter.gameObject.SetActive(false);
				AnchorTopRight.gameObject.SetActive(false);
				break;
		}
		arrow = anchor.Find("Panel/Arrow").gameObject;
		hand = anchor.Find("Panel/Hand").gameObject;
		// A circle highlight is used only when the rect asks for one; the other shape is hidden,
		// and setTargetInfo then shows or hides the chosen one.
		if (overlay.TargetInfo != null && overlay.TargetInfo.circle)
		{
			target = anchor.Find("Panel/Circle").GetComponent<UITexture>();
			anchor.Find("Panel/Square").gameObject.SetActive(false);
		}
		else
		{
			target = anchor.Find("Panel/Square").GetComponent<UITexture>();
			anchor.Find("Panel/Circle").gameObject.SetActive(false);
		}
		setItemInfo(overlay.ArrowInfo, arrow);
		setItemInfo(overlay.HandInfo, hand);
		setTargetInfo(overlay.TargetInfo, target);
		// This toggles the Camera itself, separate from the UICamera input toggles elsewhere.
		setEnableCamera(overlay.UseCamera);
	}

	private void setItemInfo(OverlayInfo.ItemInfo item, GameObject go)
	{
		if (item != null)
		{
			go.SetActive(true);
			// The position is set before the tween starts, so from equals item.pos.
			go.transform.localPosition = item.pos;
			go.transform.localRotation = Quaternion.Euler(item.rot);
			TweenPosition tweenPosition = TweenPosition.Begin(go, 0.5f, item.pos);
			tweenPosition.from = go.transform.localPosition;
			tweenPosition.style = UITweener.Style.PingPong;
			// The bob target moves 20 units along the pointing direction. For step 208, pos
			// (-270,-251) and z 180 ping-pong to (-270,-271). Note that z 270 moves on -x, while z
			// -90 moves on +x. Any other angle leaves to at item.pos, so there is no motion.
			if (Mathf.Abs(item.rot.z) < 0.001f)
			{
				tweenPosition.to = go.transform.localPosition + new Vector3(0f, 20f, 0f);
			}
			else if (Mathf.Abs(item.rot.z - 90f) < 0.001f)
			{
				tweenPosition.to = go.transform.localPosition + new Vector3(-20f, 0f, 0f);
			}
			else if (Mathf.Abs(item.rot.z - 180f) < 0.001f)
			{
				tweenPosition.to = go.transform.localPosition + new Vector3(0f, -20f, 0f);
			}
			else if (Mathf.Abs(item.rot.z + 90f) < 0.001f)
			{
				tweenPosition.to = go.transform.localPosition + new Vector3(20f, 0f, 0f);
			}
			else if (Mathf.Abs(item.rot.z - 270f) < 0.001f)
			{
				tweenPosition.to = go.transform.localPosition + new Vector3(-20f, 0f, 0f);
			}
			else if (Mathf.Abs(item.rot.z + 270f) < 0.001f)
			{
				tweenPosition.to = go.transform.localPosition + new Vector3(20f, 0f, 0f);
			}
		}
		else
		{
			go.SetActive(false);
		}
	}

	private void setTargetInfo(OverlayInfo.RectInfo rect, UITexture tex)
	{
		if (rect != null)
		{
			tex.gameObject.SetActive(true);
			// Shows the rect's region of the texture; for example (0.16, 0.25, 1, 1) offsets it by
			// 16% and 25%.
			tex.uvRect = rect.rect;
		}
		else
		{
			tex.gameObject.SetActive(false);
		}
	}

	private void setEnableCamera(bool useCamera)
	{
		uiCamera.enabled = useCamera;
	}

	private void OnInfoClicked()
	{
		// The id is incremented first, and every branch below tests the new value.
		TutorialManager.ppt_id++;
		if (TutorialManager.ppt_id == 333)
		{
			BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
			// Selects area 3 and copies the name from the first area model with id 3, if models
			// are loaded.
			battleSelectedModel.areaId = 3;
			AreaMapDataModel[] model = Singleton<DataBase>.Instance.GetModel<AreaMapDataModel[]>();
			if (model != null)
			{
				AreaMapDataModel[] array = model;
				foreach (AreaMapDataModel areaMapDataModel in array)
				{
					if (areaMapDataModel.areaId == 3)
					{
						battleSelectedModel.areaName = areaMapDataModel.areaName;
						break;
					}
				}
			}
			AreaPageController areaPageController = UnityEngine.Object.FindObjectOfType<AreaPageController>();
			if (areaPageController != null)
			{
				areaPageController.ShowBaner(false);
			}
			Singleton<PageSwitchManager>.Instance.SwitchPage("quest_selection_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Clean, new QuestSelectionPagePretask(3, false, 0));
		}
		else if (TutorialManager.ppt_id == 335)
		{
			// Hides the message and input before returning to the area page.
			Info.gameObject.SetActive(false);
			uiCamera.gameObject.GetComponent<UICamera>().enabled = false;
			Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", PageSwitchManager.Effect.None, PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1, false));
		}
		else if (TutorialManager.ppt_id == 337)
		{
			// Step 337 records a tutorial status with the server, then fades back to the area page
			// once the connection finishes.
			TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.ReleaseFirstMapEndAfterTutorial, delegate(APIRequestBase api)
			{
				Info.gameObject.SetActive(false);
				AreaPageController areaPageController2 = UnityEngine.Object.FindObjectOfType<AreaPageController>();
				if (areaPageController2 != null)
				{
					areaPageController2.SetCharacterVisible();
				}
				Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate
				{
					Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Clean);
				}, PageSwitchManager.Effect.None);
			});
		}
		else
		{
			if (TutorialManager.ppt_id == 9222)
			{
				// Footer menu setup for the next step, applied before Reset re-runs OnEnable.
				AnchorCenter.Find("Panel").gameObject.layer = Config.LAYER_FOOTERMENU;
				FooterMenuUtility.ShowFooterMenuTutorialMap();
			}
			else if (TutorialManager.ppt_id == 415)
			{
				AnchorCenter.Find("Panel").gameObject.layer = Config.LAYER_FOOTERMENU;
				FooterMenuUtility.ShowFooterMenuTutorialMaterial();
			}
			else if (TutorialManager.ppt_id == 424)
			{
				FooterMenuUtility.SetFooterCameraEventMask(Config.LAYER_FOOTERMENU, true);
				FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
			}
			Reset();
		}
		switch (TutorialManager.ppt_id)
		{
			// For 424 this runs after the else branch above has already called Reset. It stores
			// the battle-start status, then loads the area page.
			case 424:
				TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.Step42_44BattleStart, delegate(APIRequestBase api)
				{
					Singleton<BasicConnectionUtility>.Instance.StartConnection(api, delegate
					{
						Singleton<PageSwitchManager>.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1, false));
					}, PageSwitchManager.Effect.None);
				});
				break;
		}
	}
}
