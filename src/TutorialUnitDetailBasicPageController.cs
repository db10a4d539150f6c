/*
 * Runs a click-through tutorial over the unit detail screen. StartTutorialStep shows one Steps
 * object by its 1-based number, switches that step's speech and detail overlays, and types a
 * Serifs line into a speech label. The field now holds the next step to run: OnEnable runs it, and
 * each TouchButton click either finishes the line being typed or runs the next step. Some steps
 * return early without advancing now, so one step number shows two lines on successive clicks, and
 * str_idx tells the two runs apart. The last step marks the tutorial finished and reloads the unit
 * detail page.
 */
using System.Collections;
using UnityEngine;

public class TutorialUnitDetailBasicPageController : UIControllerBase
{
    public GameObject TouchButton;

    /// <summary>
    /// Next step number to run. It starts at 1 and StartTutorialStep increments it at its end,
    /// unless a case returns early.
    /// </summary>
    public int now = 1;

    public Camera uiCamera;

    /// <summary>
    /// Indexed by step number minus one, so it needs an entry for each step number passed to
    /// StartTutorialStep (1 to 29).
    /// </summary>
    public GameObject[] Steps;
    public GameObject Step4Eris;
    public GameObject Step4Detail;
    public GameObject Step7Eris;
    public GameObject Step7Detail;
    public GameObject Step10Eris;
    public GameObject Step10DetailA;
    public GameObject Step10DetailB;
    public GameObject Step14Eris;
    public GameObject Step14Detail;
    public GameObject Step17Eris;
    public GameObject Step20Eris;
    public GameObject Step23Eris;
    public GameObject Step26Eris;
    public GameObject Step29Eris;


    /// <summary>
    /// Index of the last Serifs line chosen. Steps that run twice compare it with their first
    /// line's index to tell the first run from the second.
    /// </summary>
    public int str_idx = 0;

    public UITexture[] ClericTextures;

    /// <summary>
    /// Lines typed into the speech labels, picked by index in StartTutorialStep. Indices 0 to 25
    /// are used, so reordering entries changes which step says what.
    /// </summary>
    string[] Serifs = 
    {
		string.Format("ここはユニットの詳細画面です。{0}ユニットの詳細な情報を確認することができます。", 
		System.Environment.NewLine),

		string.Format("ユニットの基本的なパラメータが表示されます。"),

		string.Format("ここにはユニットの「戦闘タイプ」が表示されます。{0}ユニットには次の4つの戦闘タイプがあります。", 
		System.Environment.NewLine),

		string.Format("近接タイプだけや、遠隔タイプだけのパーティなど色々試してみてくださいね。"),

		string.Format("ここにはユニットの「属性」が表示されます。{0}ユニットには次の10種類の属性と相性があります。",
		System.Environment.NewLine),

		string.Format("倒せなかった強敵も属性相性を突けば、{0}倒せるようになるかもしれません。", 
		System.Environment.NewLine),

		string.Format("相性の良いパーティを組んでみてください。"),

		string.Format("ここにはユニットの「状態異常耐性」が表示されます。"),

		string.Format("ユニットには次の6つの状態異常耐性があります。"),

		string.Format("状態異常攻撃を使う敵が現れた際には、その状態異常耐性の高い"),

		string.Format("ユニットを連れて行きましょう。"),

		string.Format("ここはユニットが覚醒しているかどうかが表示されています。"),

		string.Format("覚醒をすると様々な恩恵があるんです。"),

		string.Format("覚醒の紋章は曜日イベントで手に入ります。忘れずに獲得しましょう。"),

		string.Format("ここはユニットの限界突破状態を表します。"),

		string.Format("限界突破をすると最大レベルとステータスが上昇するんです"),

		string.Format("統合画面で同じユニットに統合することで、限界突破が行われます。"),

		string.Format("限界突破は4回まで可能です。"),

		string.Format("ここを押すとユニットの必殺技と奥義の詳細を見ることができます。",
		System.Environment.NewLine),

		string.Format("奥義と必殺技には熟練度が存在し、戦闘タイプが{0}同じユニットを統合すると、上昇する場合があります。",
		System.Environment.NewLine),

		string.Format("ユニットの固有のスキルです。{0}持っていると様々なプラス効果があります。",
		System.Environment.NewLine),

		string.Format("そのユニットのユニットストーリーをクリアすることで手に入れることが可能です。"),

		string.Format("ユニットの持つリーダースキルです。{0}パーティリーダーにすると効果が発揮されます", 
		System.Environment.NewLine),

		string.Format("フレンドにバトルに連れて行ってもらう際は、フレンドスキルとして発動するんです。"),

		string.Format("ご説明は以上となります。分からないことがある時は、メニューのヘルプをご覧ください。"),

		string.Format("最後までお聞き頂いてありがとうございました！",
		System.Environment.NewLine),
    };

    GameObject _nowGo;
    /// <summary>
    /// Full text of the current line. When a click cuts the typewriter effect short,
    /// OnButtonClicked writes this into the label.
    /// </summary>
    string _nowString;

    void Awake()
    {
        // The button calls OnButtonClicked by name, so renaming that method breaks the button.
        RegistLegacyUIButton(TouchButton, "OnButtonClicked", UIButtonMessage.Trigger.OnClick);
        var texture = TextureListModel.GetTextureModel("unit/full", "0781.png");
        // If the texture model isn't found, the ClericTextures keep whatever texture they already
        // had.
        if (texture == null)
        {
            return;
        }
        // Every entry is given the same loaded texture.
        foreach (var i in ClericTextures)
        {
            i.mainTexture = texture.Texture;
        }
    }

    void OnEnable()
    {
        SetAtlasTexture();
        // now isn't reset here, so re-enabling the page runs whatever step now holds rather than
        // step 1.
        GoNext();
        // The footer goes to the default layer while the tutorial is open, and OnDisable puts it
        // back on the footer layer.
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_DEFAULT);
    }

    void OnDisable()
    {
        // History entries are popped only when this page is on top; two are popped, this page's
        // entry and the one beneath it.
        if (PageRoot.PeekHistory() == "tutorial_unit_detail_basic_page")
        {
            PageRoot.PopHistory();
            PageRoot.PopHistory();
        }
        FooterMenuUtility.SetFooterMenuLayer(Config.LAYER_FOOTERMENU);
    }

    void GoNext()
    {
        StartTutorialStep(now);
    }

    public void OnButtonClicked()
    {
        // This finds any TypewriterEffect in the scene, not only one under this page. While one
        // exists, a click completes the text instead of advancing, and destroying the effect lets
        // the next click advance.
        var te = GameObject.FindObjectOfType<TypewriterEffect>();
        if (te)
        {
            te.GetComponent<UILabel>().text = _nowString;
            GameObject.Destroy(te);
        }
        else
        {
            GoNext();
        }
    }

    /// <summary>
    /// id is 1-based. Every step object is deactivated first, so only the requested one stays
    /// visible.
    /// </summary>
    void showStepByID(int id)
    {
        foreach (var step in Steps)
        {
            step.SetActive(false);
        }
        Steps[id - 1].SetActive(true);
    }

    void setErisSerif(GameObject go, string str)
    {
        // If this path is missing, nothing is shown or typed, although the caller has already set
        // _nowString.
        Transform paneltr = go.transform.Find("Panel/Label_Content");
        if (paneltr != null)
        {
            var label = paneltr.GetComponent<UILabel>();
            label.text = str;
            // The label stays disabled until the coroutine turns it back on one frame later, after
            // the typewriter effect has been added.
            label.enabled = false;
            CustomTypewriterEffect.AddTypewriterEffect(paneltr.gameObject, 40);
            StartCoroutine(iWaitOneFrame(() =>
            {
                label.enabled = true;
            }));
        }
    }

    /// <summary>
    /// Shows the step's object, then sets its overlays and text. Cases that return leave now
    /// unchanged, so the same step runs again on the next click; every other case falls through to
    /// now++.
    /// </summary>
    public void StartTutorialStep(int ppt_id)
    {
        showStepByID(ppt_id);
        switch (ppt_id)
        {
            case 1:
                // Step 1 only records the line for OnButtonClicked and doesn't call setErisSerif.
                _nowString = Serifs[str_idx = 0];
                break;
            // Step 2 only swaps the visible step object, and _nowString keeps step 1's line.
            case 2:
                
                break;
            case 3:
                _nowString = Serifs[str_idx = 1];

                // Moves the Tutorial-tagged panel onto the tutorial layer at depth 4. Step 4 puts
                // it back on the default layer at depth 0.
                GameObject tutorialGo = GameObject.FindGameObjectWithTag("Tutorial");
                if (tutorialGo != null)
                {
                    UIPanel panel = tutorialGo.GetComponent<UIPanel>();
                    if (panel != null)
                    {
                        LayerManager.ChangeLayerRecursively(tutorialGo.transform, Config.LAYER_TUTORIAL);
                        panel.depth = 4;
                    }
                }
                break;
            case 4:
                Step4Detail.SetActive(false);
                Step4Eris.SetActive(true);
                setErisSerif(Step4Eris, _nowString = Serifs[str_idx = 2]);

                tutorialGo = GameObject.FindGameObjectWithTag("Tutorial");
                if (tutorialGo != null)
                {
                    UIPanel panel = tutorialGo.GetComponent<UIPanel>();
                    if (panel != null)
                    {
                        LayerManager.ChangeLayerRecursively(tutorialGo.transform, Config.LAYER_DEFAULT);
                        panel.depth = 0;
                    }
                }
                break;
            case 5:
                Step4Detail.SetActive(true);
                Step4Eris.SetActive(false);
                break;
            case 6:
                Step4Detail.SetActive(false);
                Step4Eris.SetActive(true);
                setErisSerif(Step4Eris, _nowString = Serifs[str_idx = 3]);
                break;
            case 7:
                Step7Detail.SetActive(false);
                Step7Eris.SetActive(true);
                setErisSerif(Step7Eris, _nowString = Serifs[str_idx = 4]);
                break;
            case 8:
                Step7Detail.SetActive(true);
                Step7Eris.SetActive(false);
                break;
            case 9:
                Step7Detail.SetActive(false);
                if (!Step7Eris.activeSelf)
                {
                    Step7Eris.SetActive(true);
                    setErisSerif(Step7Eris, _nowString = Serifs[str_idx = 5]);
                    return;
                }
                else
                {
                    setErisSerif(Step7Eris, _nowString = Serifs[str_idx = 6]);
                }
                break;
            case 10:
                Step10DetailA.SetActive(false);
                Step10DetailB.SetActive(false);
                Step10Eris.SetActive(true);
                if (str_idx < 7)
                {//初回
                    setErisSerif(Step10Eris, _nowString = Serifs[str_idx = 7]);
                    return;
                }
                else
                {
                    setErisSerif(Step10Eris, _nowString = Serifs[str_idx = 8]);
                }
                break;
            case 11:
                Step10DetailA.SetActive(true);
                Step10DetailB.SetActive(false);
                Step10Eris.SetActive(false);
                break;
            case 12:
                Step10DetailA.SetActive(false);
                Step10DetailB.SetActive(true);
                Step10Eris.SetActive(false);
                break;
            case 13:
                Step10DetailA.SetActive(false);
                Step10DetailB.SetActive(false);
                Step10Eris.SetActive(true);
                if (str_idx < 9)
                {
                    setErisSerif(Step10Eris, _nowString = Serifs[str_idx = 9]);
                    return;
                }
                else
                {
                    setErisSerif(Step10Eris, _nowString = Serifs[str_idx = 10]);
                }
                break;
            case 14:
                Step14Detail.SetActive(false);
                Step14Eris.SetActive(true);
                if (str_idx < 11)
                {
                    setErisSerif(Step14Eris, _nowString = Serifs[str_idx = 11]);
                    return;
                }
                else
                {
                    setErisSerif(Step14Eris, _nowString = Serifs[str_idx = 12]);
                }
                break;
            case 15:
                Step14Detail.SetActive(true);
                Step14Eris.SetActive(false);
                break;
            case 16:
                Step14Detail.SetActive(false);
                Step14Eris.SetActive(true);
                setErisSerif(Step14Eris, _nowString = Serifs[str_idx = 13]);
                break;
            case 17:
                Step17Eris.SetActive(true);
                if (str_idx < 14)
                {
                    setErisSerif(Step17Eris, _nowString = Serifs[str_idx = 14]);
                    return;
                }
                else
                {
                    setErisSerif(Step17Eris, _nowString = Serifs[str_idx = 15]);
                }
                break;
            case 18:
                if (str_idx < 16)
                {
                    setErisSerif(Step17Eris, _nowString = Serifs[str_idx = 16]);
                    return;
                }
                else
                {
                    setErisSerif(Step17Eris, _nowString = Serifs[str_idx = 17]);
                }
                break;

            case 19:
                Step20Eris.SetActive(true);
                setErisSerif(Step20Eris, _nowString = Serifs[str_idx = 18]);
                break;
            case 20:
                Step20Eris.SetActive(true);
                setErisSerif(Step20Eris, _nowString = Serifs[str_idx = 19]);
                break;

            case 21:
                Step23Eris.SetActive(false);
                var detailPage = GameObject.FindObjectOfType<UnitDetailPageController>();
                if (detailPage != null)
                {
                    detailPage.OnPopupReturnButtonClicked(false);
                }
                break;

            case 22:
                Step23Eris.SetActive(true);
                setErisSerif(Step23Eris, _nowString = Serifs[str_idx = 20]);
                break;

            case 23:
                setErisSerif(Step23Eris, _nowString = Serifs[str_idx = 21]);
                break;

            case 24:
                Step26Eris.SetActive(false);
                break;

            case 25:
                Step26Eris.SetActive(true);
                setErisSerif(Step26Eris, _nowString = Serifs[str_idx = 22]);
                break;

            case 26:
                setErisSerif(Step26Eris, _nowString = Serifs[str_idx = 23]);
                break;

            case 27:
                Step29Eris.SetActive(true);
                setErisSerif(Step29Eris, _nowString = Serifs[str_idx = 24]);
                break;

            case 28:
                setErisSerif(Step29Eris, _nowString = Serifs[str_idx = 25]);
                break;

            case 29:
                // Reopens the detail page's popup and records FirstUnitDetailEnd before reloading
                // unit_detail_page with a clean load.
                detailPage = GameObject.FindObjectOfType<UnitDetailPageController>();
                if (detailPage != null)
                {
                    detailPage.PanelPopup.gameObject.SetActive(true);
                }
                TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.FirstUnitDetailEnd);
                Singleton<PageSwitchManager>.Instance.SwitchPage("unit_detail_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean);

                break;
        }
        // Reached by every case that breaks, including step numbers with no case.
        now++;
    }

    /// <summary>
    /// Yields once, so the action runs on the next frame; a null action is skipped.
    /// </summary>
    IEnumerator iWaitOneFrame(System.Action action)
    {
        yield return null;

        if (action != null)
        {
            action();
        }
    }
}
