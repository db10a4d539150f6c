/*
 * Runs a scripted pentagram tutorial as a step machine: Next raises crntStep, and each case shows
 * or hides child parts, plays the next line from serihu, or arms one of four step buttons. The
 * script moves forward in two ways: taps on the serihu frame call Next, while the step buttons and
 * the popup's Yes and OK buttons fill the popup, play lines and, through OK, call Next again.
 * crntStep and serihuStep are counted apart because some steps play no line and some button clicks
 * do. While a choice is pending, the NGUI camera's event mask is narrowed to the 2dPOPUP layer and
 * frame taps are switched off. The last step loads the pentagram page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPentagramController : UIControllerBase
{
	public UILabel APLabel;

	public GameObject serihuFrame;

	public UILabel labelContent;

	public GameObject partsContainer;

	public GameObject Step7button;

	public GameObject Step9button;

	public GameObject Step12button;

	public GameObject Step21button;

	public GameObject PopupWindow;

	public GameObject PopupButtonYes;

	public GameObject PopupButtonNo;

	public GameObject PopupButtonOK;

	public UILabel AbilityAP;

	public UILabel AbilityCondition;

	public UILabel AbilityCondition1;

	public UILabel AbilityCondition2;

	public UILabel AbilityCondition3;

	public UILabel AbilityEffect;

	public UILabel AbilityName;

	public UILabel Msg;

	public GameObject PopupFinger;

	public GameObject Step3RedFrame;

	public UICamera NGUICamera;

	private SerifDetailModel detailModel;

	/// <summary>
	/// Index of the SerifListModel entry that supplies voice and SE for the next line. Each
	/// PlaySerihu call moves it on by one, so the 31 lines use entries 14 to 44.
	/// </summary>
	private int MenuStorySerifIndex = 14;

	/// <summary>
	/// Starting at -1 lets the Next call from Start land on step 0.
	/// </summary>
	private int crntStep = -1;

	/// <summary>
	/// Index of the line on screen. Step 17 and the step-21 button play no line, while the step-7,
	/// step-9 and step-12 buttons and every Yes click each play one.
	/// </summary>
	private int serihuStep = -1;

	/// <summary>
	/// Each Yes click takes one AP. The three Yes clicks, at steps 8, 16 and 21, bring it from 5 to
	/// 2.
	/// </summary>
	private int APnum = 5;

	private List<string> serihu = new List<string>
	{
		"これがペンタグラムミャ！",
		"ペンタグラムは手に入れたAPを<br/>好きなように振り分けることが出来るミャ！",
		"自分の思うように<br/>召喚士としての力を伸ばせるミャ！",
		"左上の「AP」というのが<br/>今余っている振り分けポイントミャ！",
		"これは「プレイヤーランク上昇時」と<br/>「属性熟練度の上昇時」にもらえるミャ。",
		"その「属性熟練度」というのはこれミャ！<br/>これは火熟練度になるミャ。",
		"バトルでリーダーユニットに設定したユニットの<br/>属性の熟練度がバトルのたびに溜まっていくミャ。",
		"次にこれが「アビリティ」ミャ。<br/>試しにこいつを押してみるミャ。",
		"アビリティをタップするとどんな効果が得られるかが見れるミャ",
		"とりあえず獲得してみるミャ",
		"APが１消費されて、アビリティを獲得したミャ",
		"次はこいつをタップしてみるミャ。",
		"アビリティを取るには、そのアビリティに対応する属性熟練度が必要になるミャ",
		"たとえば火属性に関わるアビリティを取りたい時は",
		"「火属性ユニットをリーダーにしてバトル」<br/>をするといいミャ。",
		"今度はこいつをタップしてみるミャ。",
		"これは「リミットアビリティ」ミャ。<br/>金色のリングの外は暗くなっているミャけど",
		"うっすらと他のアビリティがあるのが見えるかミャ？",
		"このリミットアビリティを獲得すると<br/>金色のリング「リミットリング」が解放されて",
		"新たなアビリティをとれるようになるミャ。",
		"ここのリミットアビリティもためしに獲得してみるミャ",
		"これで新たなエリアが出てきて新しいアビリティが取れるようになったミャ。",
		"また両端のリミットリングを解放しないと<br/>熟練度はそれ以上はあがらないミャ。",
		"例えば「火熟練度」が5になった場合",
		"火水のリミットリングと火闇のリミットリングを<br/>解放しないと先に進めないから注意するミャ。",
		"ここのリミットアビリティもためしに獲得してみるミャ",
		"APが１消費されて、アビリティを獲得したミャ",
		"ほら、これで火属性熟練度が<br/>5より先に延ばせるようになったミャ。",
		"これで分かったかミャ？",
		"分からないことがあったら、右上の「ヘルプ」ボタンで何度でもこのチュートリアルを見れるミャ。",
		"色々試してみて、お気に入りの組み合わせを見つけてくれミャ。"
	};

	private void Awake()
	{
		if (this.PopupButtonOK != null)
		{
			base.RegistUIButton(this.PopupButtonOK, "OnPopupButtonOKClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		if (this.PopupButtonYes != null)
		{
			base.RegistUIButton(this.PopupButtonYes, "OnPopupButtonYesClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
		}
		// The step buttons start with no collider; Next registers each one and enables its
		// collider only at its own step.
		this.Step7button.GetComponent<BoxCollider>().enabled = false;
		this.Step9button.GetComponent<BoxCollider>().enabled = false;
		this.Step12button.GetComponent<BoxCollider>().enabled = false;
		this.Step21button.GetComponent<BoxCollider>().enabled = false;
		if (this.serihuFrame != null)
		{
			base.RegistLegacyUIButton(this.serihuFrame, "OnSerihuBtnClicked", UIButtonMessage.Trigger.OnClick);
		}
		this.changePartsDisp("BG1,Luu1", true);
		base.SetAtlasTexture();
	}

	private void OnEnable()
	{
		base.SetAtlasTexture();
	}

	private void Start()
	{
		this.Next();
	}

	public void OnSerihuBtnClicked()
	{
		// While the typewriter effect is still attached, the first tap removes it and shows the
		// whole line; only a tap with no effect left advances.
		if (this.labelContent.GetComponent<CustomTypewriterEffect>() != null)
		{
			UnityEngine.Object.Destroy(this.labelContent.GetComponent<CustomTypewriterEffect>());
			this.labelContent.text = UILabelUtility.ReplaceNewLine(this.serihu[this.serihuStep], "nl");
		}
		else
		{
			this.Next();
		}
	}

	private void Next()
	{
		// One step per call. For example, the step-7 button opens the popup and a frame tap
		// reaches step 8, which narrows input to the popup; Yes spends AP, and OK calls Next for
		// step 9.
		this.crntStep++;
		// Fetched on every call, but only steps 15 and 20 move the finger tween's endpoints with
		// it.
		TweenPosition component = this.PopupFinger.GetComponent<TweenPosition>();
		switch (this.crntStep)
		{
		case 0:
			this.PlaySerihu();
			this.APLabel.text = "AP:" + this.APnum;
			break;
		case 1:
		case 2:
			this.PlaySerihu();
			break;
		case 3:
			this.PlaySerihu();
			this.Step3RedFrame.SetActive(true);
			break;
		case 4:
			this.PlaySerihu();
			break;
		case 5:
			this.Step3RedFrame.SetActive(false);
			this.changePartsDisp("step5", true);
			this.PlaySerihu();
			break;
		case 6:
			this.PlaySerihu();
			break;
		case 7:
			// Frame taps stay off until the step-7 button handler turns them back on.
			this.setSerihuClick(false);
			this.changePartsDisp("step5", false);
			this.changePartsDisp("step7", true);
			this.PlaySerihu();
			this.PopupFinger.SetActive(false);
			base.RegistUIButton(this.Step7button, "OnStep7buttonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
			this.Step7button.GetComponent<BoxCollider>().enabled = true;
			break;
		case 8:
			this.setStep8();
			break;
		case 9:
			this.setSerihuClick(false);
			this.changePartsDisp("step9", true);
			this.PlaySerihu();
			base.RegistUIButton(this.Step9button, "OnStep9buttonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
			this.Step9button.GetComponent<BoxCollider>().enabled = true;
			break;
		case 10:
			this.PlaySerihu();
			break;
		// After the line, setStep11 turns frame taps off and narrows input to the popup, so the OK
		// left on the step-9 popup leads to step 12.
		case 11:
			this.PlaySerihu();
			this.setStep11();
			break;
		case 12:
			this.changePartsDisp("step12", true);
			this.setSerihuClick(false);
			this.PlaySerihu();
			base.RegistUIButton(this.Step12button, "OnStep12buttonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
			this.Step12button.GetComponent<BoxCollider>().enabled = true;
			break;
		case 13:
		case 14:
			this.PlaySerihu();
			break;
		case 15:
			this.PlaySerihu();
			component.from = new Vector3(137f, -94f, 0f);
			component.to = new Vector3(137f, -74f, 0f);
			break;
		case 16:
			this.PlaySerihu();
			// The popup opened by the step-12 button is still showing, since nothing before this
			// step hides it; setStep16 turns it into a Yes/No popup.
			this.setStep16();
			break;
		case 17:
			// No line and no change. OK after the step-16 Yes has turned frame taps back on, so
			// the next tap goes to step 18.
			break;
		case 18:
			this.changePartsDisp("step18", true);
			this.PlaySerihu();
			break;
		case 19:
			this.changePartsDisp("BG3,Luu1,step18", false);
			this.changePartsDisp("step19,Luu3,BG4", true);
			this.PlaySerihu();
			break;
		case 20:
			this.PlaySerihu();
			component.from = new Vector3(137f, -94f, 0f);
			component.to = new Vector3(137f, -74f, 0f);
			break;
		case 21:
			this.setSerihuClick(false);
			this.changePartsDisp("step19", false);
			this.changePartsDisp("step21", true);
			this.PlaySerihu();
			base.RegistUIButton(this.Step21button, "OnStep21buttonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
			this.Step21button.GetComponent<BoxCollider>().enabled = true;
			break;
		case 22:
		case 23:
		case 24:
		case 25:
			this.PlaySerihu();
			break;
		case 26:
			Singleton<PageSwitchManager>.Instance.SwitchPage("pentagram_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new PentagramPagePretask(), null);
			break;
		}
	}

	public void OnPopupButtonOKClicked()
	{
		this.PopupFinger.SetActive(false);
		this.PopupWindow.SetActive(false);
		// Default is layer 0, so the mask becomes 1. This undoes the 2dPOPUP limit set by
		// setStep8, setStep11, setStep16 and the step-21 button.
		this.NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
		this.setSerihuClick(true);
		this.Next();
	}

	public void OnPopupButtonYesClicked()
	{
		this.Msg.text = "アビリティを獲得しました！";
		// Yes and No are swapped for OK, so the same popup closes through OnPopupButtonOKClicked.
		this.PopupButtonYes.SetActive(false);
		this.PopupButtonNo.SetActive(false);
		this.PopupButtonOK.SetActive(true);
		// The pre-decrement makes the label show the new value: 5 becomes AP:4.
		this.APLabel.text = "AP:" + --this.APnum;
		TweenPosition component = this.PopupFinger.GetComponent<TweenPosition>();
		if (this.crntStep == 8)
		{
			component.from = new Vector3(7f, -94f, 0f);
			component.to = new Vector3(7f, -74f, 0f);
		}
		if (this.crntStep == 16)
		{
			this.changePartsDisp("BG2", false);
			this.changePartsDisp("BG3", true);
			component.from = new Vector3(7f, -94f, 0f);
			component.to = new Vector3(7f, -74f, 0f);
		}
		// At steps 16 and 21 the background moves on as well, BG2 to BG3 and BG4 to BG5.
		if (this.crntStep == 21)
		{
			this.changePartsDisp("BG4", false);
			this.changePartsDisp("BG5", true);
			component.from = new Vector3(7f, -94f, 0f);
			component.to = new Vector3(7f, -74f, 0f);
		}
		this.PlaySerihu();
	}

	public void OnStep7buttonClicked()
	{
		// Turning the collider off first stops a second tap from reopening the popup.
		this.Step7button.GetComponent<BoxCollider>().enabled = false;
		this.changePartsDisp("step7", false);
		this.AbilityAP.text = "消費AP：1";
		this.AbilityCondition.text = "条件：火熟練度1";
		this.AbilityCondition1.text = this.AbilityCondition2.text = this.AbilityCondition3.text = string.Empty;
		this.AbilityEffect.text = "効果：火属性ユニットの攻撃力+30";
		this.AbilityName.text = "炎の爪Ⅰ";
		this.Msg.text = "このアビリティを獲得しますか？";
		this.PopupButtonYes.SetActive(true);
		this.PopupButtonNo.SetActive(true);
		this.PopupButtonOK.SetActive(false);
		this.PopupWindow.SetActive(true);
		this.PlaySerihu();
		// The popup stays open, and the next frame tap goes to step 8.
		this.setSerihuClick(true);
	}

	public void OnStep9buttonClicked()
	{
		this.Step9button.GetComponent<BoxCollider>().enabled = false;
		this.changePartsDisp("step9", false);
		this.AbilityAP.text = "消費AP：1";
		this.AbilityCondition.text = "条件：火熟練度4";
		this.AbilityCondition1.text = this.AbilityCondition2.text = this.AbilityCondition3.text = string.Empty;
		this.AbilityEffect.text = "効果：火属性ユニットのHP+50";
		this.AbilityName.text = "炎の付与Ⅰ";
		this.Msg.text = string.Format("このアビリティは獲得条件を満たしていないため{0}獲得できません。", Environment.NewLine);
		this.PopupButtonYes.SetActive(false);
		this.PopupButtonNo.SetActive(false);
		// OK is the only button, so nothing can be taken here. Frame taps carry on through steps
		// 10 and 11 before OK is needed.
		this.PopupButtonOK.SetActive(true);
		this.PopupWindow.SetActive(true);
		this.PlaySerihu();
		this.setSerihuClick(true);
	}

	public void OnStep12buttonClicked()
	{
		this.Step12button.GetComponent<BoxCollider>().enabled = false;
		this.changePartsDisp("step12", false);
		this.AbilityAP.text = "消費AP：1";
		this.AbilityCondition.text = "条件：火熟練度5";
		this.AbilityCondition1.text = "水熟練度5";
		this.AbilityCondition2.text = "炎の付与Ⅰ";
		this.AbilityCondition3.text = "水の付与Ⅰ";
		this.AbilityEffect.text = "効果：麻痺攻撃の回避率2％UP";
		this.AbilityName.text = "氷炎の結界Ⅰ";
		this.Msg.text = string.Format("このアビリティは獲得条件を満たしていないため{0}獲得できません。", Environment.NewLine);
		this.PopupButtonYes.SetActive(false);
		this.PopupButtonNo.SetActive(false);
		this.PopupButtonOK.SetActive(true);
		this.PopupWindow.SetActive(true);
		this.PlaySerihu();
		this.setSerihuClick(true);
	}

	public void OnStep21buttonClicked()
	{
		this.Step21button.GetComponent<BoxCollider>().enabled = false;
		this.changePartsDisp("step21", false);
		this.AbilityAP.text = "消費AP：1";
		this.AbilityCondition.text = "条件：火熟練度5";
		this.AbilityCondition1.text = "闇熟練度5";
		this.AbilityCondition2.text = "炎の付与Ⅰ";
		this.AbilityCondition3.text = "闇の付与Ⅰ";
		this.AbilityEffect.text = "効果：石化攻撃の回避率2％UP";
		this.AbilityName.text = "黒炎の結界Ⅰ";
		this.Msg.text = "このアビリティを獲得しますか？";
		this.PopupButtonYes.SetActive(true);
		this.PopupButtonNo.SetActive(true);
		this.PopupButtonOK.SetActive(false);
		this.PopupWindow.SetActive(true);
		this.PopupFinger.transform.localPosition = new Vector3(120f, -70f, 0f);
		this.PopupFinger.SetActive(true);
		this.NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		this.setSerihuClick(true);
	}

	private void setStep8()
	{
		// Frame taps go off, so Yes on the step-7 popup is what moves the script on.
		this.NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		this.PopupFinger.transform.localPosition = new Vector3(120f, -70f, 0f);
		this.PopupFinger.SetActive(true);
		this.PlaySerihu();
		this.setSerihuClick(false);
	}

	private void setStep11()
	{
		this.PopupFinger.transform.localPosition = new Vector3(0f, -70f, 0f);
		this.PopupFinger.SetActive(true);
		this.NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
		this.setSerihuClick(false);
	}

	private void setStep16()
	{
		this.setSerihuClick(false);
		this.changePartsDisp("BG1", false);
		this.changePartsDisp("BG2", true);
		this.Msg.text = "このアビリティを獲得しますか？";
		this.PopupButtonYes.SetActive(true);
		this.PopupButtonNo.SetActive(true);
		this.PopupButtonOK.SetActive(false);
		this.PopupFinger.SetActive(true);
		this.NGUICamera.eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
	}

	private void setSerihuClick(bool enable)
	{
		// Decides whether taps on the frame reach OnSerihuBtnClicked.
		this.serihuFrame.GetComponent<BoxCollider>().enabled = enable;
	}

	private void changePartsDisp(string names, bool status)
	{
		// Each comma-separated name must be a child of partsContainer. Spaces are not trimmed, so
		// "BG3, Luu1" would look up " Luu1".
		string[] array = names.Split(new char[]
		{
			','
		});
		for (int i = 0; i < array.Length; i++)
		{
			string name = array[i];
			this.partsContainer.transform.FindChild(name).gameObject.SetActive(status);
		}
	}

	private void PlaySerihu()
	{
		// The first call reads entry 14, the next 15, because the index moves on at the end.
		this.detailModel = Singleton<DataBase>.Instance.GetModel<SerifListModel>().GetSerifDetailByIndex(this.MenuStorySerifIndex);
		// The index stops at the last line, 30, so any extra call shows that line again.
		if (this.serihuStep < this.serihu.Count - 1)
		{
			this.serihuStep++;
		}
		// The voice call stops sound effects first and the SE call does not, so an entry's SE can
		// overlap its voice.
		this.PlayVoice(this.detailModel.voice, true);
		this.PlaySE(this.detailModel.se, false);
		// The label stays disabled while its text and typewriter effect are set, and iWaitOneFrame
		// enables it again one frame later.
		this.labelContent.enabled = false;
		this.labelContent.text = UILabelUtility.ReplaceNewLine(this.serihu[this.serihuStep], "nl");
		CustomTypewriterEffect.AddTypewriterEffect(this.labelContent.gameObject, 40, null);
		base.StartCoroutine(this.iWaitOneFrame(delegate
		{
			this.labelContent.enabled = true;
		}));
		this.MenuStorySerifIndex++;
	}

	private IEnumerator iWaitOneFrame(Action action)
	{
		yield return null;
		if (action != null)
		{
			action();
		}
		yield break;
	}

	private void PlayBGM(string bgm)
	{
		if (!string.IsNullOrEmpty(bgm))
		{
			AudioClip assetBundle = AssetbundleListModel.getAssetBundle<AudioClip>("bgm", bgm);
			if (assetBundle != null)
			{
				Singleton<SoundManager>.Instance.PlayBGM(assetBundle, true, true);
			}
		}
	}

	private void PlaySE(string se, bool mustStop)
	{
		if (mustStop)
		{
			Singleton<SoundManager>.Instance.StopSE();
		}
		if (!string.IsNullOrEmpty(se))
		{
			AudioClip assetBundle = AssetbundleListModel.getAssetBundle<AudioClip>("story_se", se);
			if (assetBundle != null)
			{
				Singleton<SoundManager>.Instance.PlaySE(assetBundle, 1f, false, false);
			}
			else
			{
				// A missing clip only logs a warning, and the line still plays without it.
				Debug.LogWarning("AudioClip " + se + " is null");
			}
		}
	}

	private void PlayVoice(string voice, bool mustStop)
	{
		if (mustStop)
		{
			Singleton<SoundManager>.Instance.StopSE();
		}
		if (!string.IsNullOrEmpty(voice))
		{
			AudioClip assetBundle = AssetbundleListModel.getAssetBundle<AudioClip>("story_voice", voice);
			if (assetBundle != null)
			{
				Singleton<SoundManager>.Instance.PlaySE(assetBundle, 1f, true, false);
			}
			else
			{
				Debug.LogWarning("AudioClip " + voice + " is null");
			}
		}
	}
}
