/*
 * Plays the opening sequence with the title music while a background download runs. Update reveals
 * the skip button once the download completes, and moves on when LastAnim becomes null, which in
 * Unity also covers a destroyed object. Moving on, whether from Update or from skip, either
 * continues at once or, if the download is unfinished, opens its dialog with goNext as the
 * continuation. goNext records TutorialStart and then switches to the conversation page.
 */
using UnityEngine;
using MessagePack;
public class TutorialOpeningPageController : UIControllerBase
{
    public GameObject Op;
    public GameObject LastAnim;
    public UILabel ProgressLabel;
    public GameObject SkipButton;
    public GameObject LetterAnimation;
    private BackgroundDownloadManager backgroundDownload;

    public int LoadingAnimMaxDot = 3;
    public float LoadingAnimInterval = 0.5f;

    void Awake()
    {
        if (SkipButton != null)
        {
            this.RegistUIButton(SkipButton, "OnSkipButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
        }
    }
    // Use this for initialization
    void Start()
    {
        // 臼ではbgmが停止されていない場合があるので停止しておく
        Singleton<SoundManager>.Instance.StopBGM(false);
        // タイトルのBGMを流す
        Singleton<SoundManager>.Instance.PlayBGM("maintheme_full", true);

        backgroundDownload = new BackgroundDownloadManager();
        backgroundDownload.Start();
        LetterAnimation.SetActive(true);
    }

    void OnEnable()
    {
        Op.SetActive(true);
    }


    // Update is called once per frame
    void Update()
    {
        // activeSelf doubles as a once-only flag, so this swap happens on a single frame.
        if (backgroundDownload.Completed && !SkipButton.gameObject.activeSelf)
        {
            LetterAnimation.SetActive(false);
            SkipButton.gameObject.SetActive(true);
        }
        if (LastAnim == null)
        {
            goNextOrDownload();
        }
    }

    private void OnSkipButtonClicked()
    {
        goNextOrDownload();
    }

    private void goNextOrDownload()
    {
        // A fresh object keeps LastAnim non-null, so Update does not call this again on every
        // frame.
        LastAnim = new GameObject();
        if (backgroundDownload.Completed)
        {
            goNext();
        }
        else
        {
            backgroundDownload.OpenDialog(goNext);
        }
    }

    private void goNext()
    {
        // Disabling the collider stops a second skip from sending the status again.
        SkipButton.GetComponent<BoxCollider>().enabled = false;
        TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.TutorialStart,
            api =>
            {
                Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
                {

                    PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Loading,
                        PageSwitchManager.LoadType.Clean, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.TutorialStart, false));
                }, PageSwitchManager.Effect.None);
            });
    }
}
