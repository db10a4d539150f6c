/*
 * Handles name entry in the story tutorial: the player types a name or picks a random one,
 * confirms it in a popup, and the name is sent to the server. On success the tutorial status is
 * set to NameInputEnd, and after that request finishes the conversation page loads. On error the
 * confirm popup is swapped for a return popup showing the server message. While either popup is
 * open, the NGUI camera takes events only from the 2dPOPUP layer; the No and Return buttons set it
 * back to Default.
 */
using Master;
using System;
using UnityEngine;
using BattleConnectDataTypes;
using MessagePack;

public class TutorialStoryPageController : UIControllerBase
{
    private string[] defaultNameList = new string[15]
    {
        "カルス", "カイン", "アラン", "アレン", "ロイ", "ルーク", "グレン", "ノア", "ウィル", "アシル",
        "カイ", "フィル", "バン", "ガン", "フェイ"
    };

    public GameObject Step;

    public GameObject ConfirmButton;

    public GameObject DefaultNameButton;

    public UILabel LabelName;

    public UILabel LabelConfirmName;

    public GameObject ConfirmPopup;

    public GameObject ButtonYes;

    public GameObject ButtonNo;

    public Camera NGUICamera;

    public GameObject ReturnPopup;

    public GameObject ReturnButton;

    public UILabel ReturnPopupLabel;

    public UITexture MainCharaTexture;

    private void Awake()
    {
        if (ConfirmButton != null)
        {
            RegistUIButton(ConfirmButton, "OnConfirmButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
        if (DefaultNameButton != null)
        {
            RegistUIButton(DefaultNameButton, "OnDefaultNameButtonClicked", UIButtonMessage.Trigger.OnClick, 0f, null);
        }
        if (ReturnButton != null)
        {
            RegistUIButton(ReturnButton, "OnReturnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        }
    }

    private void OnEnable()
    {
        TextureModel textureModel = TextureListModel.GetTextureModel("unit/full", "50001.png");
        // If no texture model is found, MainCharaTexture keeps whatever texture it had.
        if (textureModel != null)
        {
            MainCharaTexture.mainTexture = textureModel.Texture;
        }

        Step.SetActive(true);
        SetAtlasTexture();
    }

    public void OnButtonYesClicked(GameObject sender)
    {
        // Unregistering Yes and No at once stops a second tap from sending another request.
        // OnConfirmButtonClicked registers them again for the next try, including after an error.
        UnregistUIButton(ButtonYes);
        UnregistUIButton(ButtonNo);

        UserNameReq req = new UserNameReq(LabelName.text);
        var groupTask = new GroupConnectionTask();

        // The cached UserDataModel is removed before a request whose response type is
        // UserDataModel.
        Singleton<DataBase>.Instance.DeleteModel<UserDataModel>();
        var api = groupTask.AddRequest<UserSaveNameRequest, UserDataModel>(_ => { onSaveNameFinish(); }, false);
        api.SetData(req);
        // On failure the name stays in LabelName, and the Return button closes both popups so the
        // player can try again.
        api.SetOnError(header =>
        {
            ReturnPopup.SetActive(true);
            ConfirmPopup.SetActive(false);
            ReturnPopupLabel.text = header.errorMessage;
        });
        groupTask.Enqueue(PageSwitchManager.Effect.InPageLoading);
    }

    public void OnConfirmButtonClicked()
    {
        // An empty label or the placeholder text does nothing, so the popup opens only for a typed
        // or picked name.
        if (LabelName.text == string.Empty || LabelName.text == "名前10文字以内") return;

        ConfirmPopup.SetActive(true);
        RegistUIButton(ButtonYes, "OnButtonYesClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        RegistUIButton(ButtonNo, "OnButtonNoClicked", UIButtonMessage.Trigger.OnClick, 0.5f, null);
        ReturnPopup.SetActive(false);
        LabelConfirmName.text = string.Format("{0}で{1}よろしいですか", LabelName.text, Environment.NewLine);
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("2dPOPUP");
        }
    }

    public void OnDefaultNameButtonClicked(GameObject sender)
    {
        // Random.Range with int bounds excludes the upper one, so the index runs from 0 to 14.
        LabelName.text = defaultNameList[UnityEngine.Random.Range(0, defaultNameList.Length)];
    }

    public void OnButtonNoClicked()
    {
        ConfirmPopup.SetActive(false);
        ReturnPopup.SetActive(false);
        if (NGUICamera != null)
        {
            NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }
    }

    public void OnReturnButtonClicked()
    {
        this.ConfirmPopup.SetActive(false);
        this.ReturnPopup.SetActive(false);
        if (this.NGUICamera != null)
        {
            this.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << LayerMask.NameToLayer("Default");
        }
    }

    private void onSaveNameFinish()
    {
        // Saving the tutorial status is a second request, and the page switches only after that
        // request completes.
        TutorialManager.SetTutorialStatus(TutorialManager.TutorialStatus.NameInputEnd, api => {
            Singleton<BasicConnectionUtility>.Instance.StartConnection(api, () =>
            {
                Singleton<PageSwitchManager>.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.NameInputEnd, false), null);
            }, PageSwitchManager.Effect.None);
        });
    }
}
