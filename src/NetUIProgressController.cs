/*
 * Drives the loading screen. On enable it resets the progress bar, shows or hides the recording
 * button, and fills the tip title, text and picture from LoadingTipsModel or from built-in
 * defaults. SetProgress turns a now/max pair into the height of the clipping window over the bar.
 * It also tracks whether this is the first or second load pass, shown as 1 or 2 in LabelCurrent.
 * When the second pass reaches full progress while the last letter's clip is within a set time
 * window, it raises a flag that Update uses to stop the letter animations.
 */
using UnityEngine;
using System;

public class NetUIProgressController : UIControllerBase {

    public UILabel TipLabel;
    public GameObject EveryplayStart;
    public GameObject LoadingEffectParent;
    public GameObject PreviousLoadingIcon;
    public UILabel LabelCurrent;
    public UIPanel ClippingPanel;
    public GameObject LastLetterAnimation;
    public UITexture TipTexture;
    public UIGradientLabel TipsTitleLabel;
    public UILabel TipsDetailLabel;
	
	/// <summary>
	/// isFirstLoad starts true and turns false when now drops back to 0 after the first pass has
	/// started. firstLoadHasStarted and secondLoadHasStarted make each of these switches happen
	/// once per enable.
	/// </summary>
	public bool isFirstLoad;
	
	public bool firstLoadHasStarted;
	
	public bool secondLoadHasStarted;
	
	public bool letterAnimationMustStop;

	// イージング用
    public float EffectSPD = 10.5f;

    private int _currentLoadNumber;
    private Effect mEffect;
    private float mProgress;
    private bool mIsEffect;
    private int Now ;
    private int Max ;

    //一本当たりの長さ
    private float clippingMax;
    private float clippingMin;
    //テクスチャの幅に依存するので、幅が変わったらこの値も弄らなければならない。
    //テクスチャの幅Y=230 そのうち帯として扱うY=115
    private static readonly float clippingYReference = 115.0f;
    /// <summary>
    /// Clip window limits: 120 at zero progress and 350 at full progress.
    /// </summary>
    private static readonly float clippingMinReference = 120.0f;
    private static readonly float clippingMaxReference = 350.0f;

	void Awake()
	{
		if( EveryplayStart != null) {
            RegistUIButton( EveryplayStart, "OnEveryplayStartClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
		}
	}

	void OnEnable()
	{
        SetAtlasTexture();
        initLoadingAnimation();

        if( Singleton<EveryplayManager>.Instance.IsRecordingSurpported()
				&& TutorialManager.CanOpenEveryPlay()
                && Singleton<EveryplayManager>.Instance.GetEnableMode()){
            EveryplayStart.SetActive(true);
        } else{
            EveryplayStart.SetActive(false);
        }

        //ロード画面のテクスチャ時文セットをする
        LoadingTipsModel loadingTipsModel = Singleton<DataBase>.Instance.GetModel<LoadingTipsModel>();

        if (loadingTipsModel != null) {//ロード画面時文セットのモデルがあったらそれを表示する

            TipsTitleLabel.text = loadingTipsModel.titleText;
            // Line-break tags in the description are converted to newlines in three spellings:
            // <br/>, <br /> and <br>.
            TipsDetailLabel.text = loadingTipsModel.descriptionText.Replace( "<br/>",Environment.NewLine).Replace("<br />",Environment.NewLine).Replace("<br>", Environment.NewLine);

            // The image is looked up under loading/tips by the model's imageName with .jpg
            // appended, so an imageName of tip01 gives tip01.jpg.
            Texture2D _loadImage = TextureListModel.GetTextureModel("loading/tips", loadingTipsModel.imageName + ".jpg").Texture;
            TipTexture.mainTexture = _loadImage;
            

        } else {//モデルがなかったらモデルのないテクスチャを表示する
            TipsTitleLabel.text = "属性相性";
            TipsDetailLabel.text = "属性相性はブレイクとダメージに大きく影響する！\n覚醒によって更に強い属性を手に入れろ！";

            Texture2D defaultTExtture2D = Resources.Load("Img/defaultTipsImg") as Texture2D;
            TipTexture.mainTexture = defaultTExtture2D;
        }

        //イベントスキップを無効にする
        UICustomButtonMessage.noMessage = false;
	}

    private void initLoadingAnimation() {
        // Resets every per-load flag and hides the clipping panel until the first SetProgress call
        // reactivates it; LabelCurrent shows 1 again.
        this.letterAnimationMustStop = false;
        this.ClippingPanel.clipRange = new Vector4 { x = 0, y = this.clippingMin, z = 0, w = NetUIProgressController.clippingMinReference };
        this.clippingMin = NetUIProgressController.clippingMinReference;
        this.clippingMax = NetUIProgressController.clippingMaxReference;
        this.ClippingPanel.gameObject.SetActive(false);
        this.LabelCurrent.text = "1";
        this.LabelCurrent.gameObject.SetActive(true);
        this.isFirstLoad = true;
        this.firstLoadHasStarted = false;
        this.secondLoadHasStarted = false;

        this.PreviousLoadingIcon.SetActive(false);
    }

    //アニメーション止める
    private void StopLettersAnimation() {
        Animation[] _anims = LoadingEffectParent.GetComponentsInChildren<Animation>();
        foreach (Animation _anim in _anims)
        {
            _anim.Stop();
        }
    }

    private void CheckLettersAnimation() { //最後のL
        Animation _anim = LastLetterAnimation.GetComponent<Animation>();
        // Only the clip named 10gAnimation on LastLetterAnimation is checked, and the flag is
        // raised when its normalized time lies strictly between 0.2 and 0.6.
        AnimationState _animState = _anim["10gAnimation"];
        if(_animState.normalizedTime > 0.2f && _animState.normalizedTime < 0.6f ) 
        {
            letterAnimationMustStop = true;
        }
    }

    private void OnEveryplayStartClicked() {
        Singleton<EveryplayManager>.Instance.SetRecordingEnabled(true);
        EveryplayStart.SetActive(false);
    }

    //現在値、最大値、-
    public void SetProgress(int now, int max, Effect effect = Effect.None) {
        if (!this.ClippingPanel.gameObject.activeSelf) {
            this.ClippingPanel.gameObject.SetActive(true);
        }

        this.Now = now;
        this.Max = max;
        // 進捗状況
        float progress = (float)now / (float)max;

        // Example call sequence (0,10), (6,10), (10,10), (0,8): the second call marks the first
        // pass as started and the fourth clears isFirstLoad. LabelCurrent then goes from 1 to 2
        // and stays at 2, because secondLoadHasStarted blocks further changes.
        if( !firstLoadHasStarted && now > 0) //1回目のロードが始まっていなくて現在値が０より大きい場合はロードしてる
        {
            firstLoadHasStarted = true;
        }
        else if (firstLoadHasStarted && now == 0) //二回目のロードに入った時
        {
            isFirstLoad = false;
        }

        // Clamped to 0..1, so a now beyond max fills the band fully; with max 0 and a positive
        // now, the division gives infinity, which is clamped to 1.
        if (progress < 0.0f)
        {
            progress = 0.0f;
        }
        else if( 1.0f <= progress)
        {
            progress = 1.0f;
        }

        //clipの端を帯の高さと仮定して求める
        float clipDiff = clippingMax - clippingMin;
        float deltaClip = clipDiff * progress;
        float clipNormarizedPos = clippingMin + deltaClip;

        this.ClippingPanel.clipRange = new Vector4 { x = 0, y = NetUIProgressController.clippingYReference, z = 0, w = clipNormarizedPos };

        this.mEffect = effect;
        this.mProgress = progress;

        // mIsEffect is never cleared in this class, so once any call passes an effect, Update
        // keeps checking letterAnimationMustStop.
        if (this.mEffect != Effect.None)
            this.mIsEffect = true;

        if (!secondLoadHasStarted) {
            if (isFirstLoad) {
                LabelCurrent.text = "1";
            }
            else {
                LabelCurrent.text = "2";
                secondLoadHasStarted = true;
            }
        }

        if( !isFirstLoad ) {
            // Reached when now is at least max, since the clamp then sets progress to exactly 1.0.
            if( progress == 1.0f) {
                CheckLettersAnimation();

            }

        }
    }

	private void Update()
	{
		if( mIsEffect == false)
			return;
        // Stopping is repeated every frame while the flag is set; initLoadingAnimation clears the
        // flag on the next enable.
        if( letterAnimationMustStop) {
            StopLettersAnimation();
        }
	}

	// エフェクトの種類
	public enum Effect
	{
		None,
		Math_Lerp,	// Mathf.Lerpを使う
	}
}
