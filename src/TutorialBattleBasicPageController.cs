/*
 * Shows one overlay step of the battle tutorial at a time, keyed by the shared
 * TutorialManager.ppt_id. Awake pairs each id in _step with the Steps object at the same index and
 * lets the BattleBasicTutorial component advance the sequence through gotoNextStep. It also puts
 * one unit texture on every prince texture. Each advance moves ppt_id to the next listed id, shows
 * only that step, and for some ids stops or resumes the battle and switches touch input. Past the
 * last id, -1 ends the tutorial.
 */
using System;
using System.Collections.Generic;
using MessagePack;
using UnityEngine;

public class TutorialBattleBasicPageController : UIControllerBase
{
    public GameObject SkipButton;
    public GameObject TouchButton;
    public Camera uiCamera;

    public GameObject[] Steps;
    public UITexture[] PrinceTextures;
    private Dictionary<int, GameObject> _stepDic = new Dictionary<int, GameObject>();
    private BattleBasicTutorial _tutorialComponent = null;

    /// <summary>
    /// The order here is the play order, and index i pairs with Steps[i], so Steps needs at least
    /// 14 entries.
    /// </summary>
    private int[] _step = {30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 41, 42, 43, 45};

    void Awake()
    {
        if (SkipButton != null)
        {
            RegistUIButtonWithoutDelay(SkipButton, "OnSkipButtonClicked", UIButtonMessage.Trigger.OnClick, 0.0f);
        }
        if (TouchButton != null)
        {
            RegistUIButtonWithoutDelay(TouchButton, "OnButtonClicked", UIButtonMessage.Trigger.OnClick, 0.0f);
        }
        Init();
        // A BattleBasicTutorial must already be in the scene when Awake runs, because the next
        // line assigns through it.
        _tutorialComponent = FindObjectOfType< BattleBasicTutorial>();
        // Battle events and the touch button therefore advance the same sequence.
        _tutorialComponent.gotoNextStep = OnButtonClicked;
        var t = TextureListModel.GetTextureModel("unit/full", "50011.png");
        // A missing texture only leaves the portraits unchanged, because the step setup above has
        // already run.
        if (t == null)return;
        foreach (var p in PrinceTextures)
        {
            p.mainTexture = t.Texture;
        }
    }

    void OnEnable()
    {
        SetAtlasTexture();

        StartTutorialStep(TutorialManager.ppt_id);
    }

    public void OnSkipButtonClicked()
    {
    }

    public void OnButtonClicked()
    {
        // The next id is written back to the shared ppt_id first, so re-enabling the page resumes
        // there. For example, 39 goes to 41, skipping the unlisted 40, and 45 goes to -1.
        StartTutorialStep(TutorialManager.ppt_id=getNext(TutorialManager.ppt_id));
    }

    public void StartTutorialStep(int ppt_id)
    {
        showStepByID(ppt_id);
        // Ids with no case, such as 32 or 42, only swap the visible step and keep the previous
        // battle and touch state.
        switch (ppt_id)
        {
            case 30:
                _tutorialComponent.StopBattle();
                EnableTouch();
                break;
            case 31:
                DisableTouch();
                _tutorialComponent.PrepareFirstSkill();
                break;
            case 33:
                _tutorialComponent.StopBattle();
                EnableTouch();
                break;
            case 35:
                DisableTouch();
                _tutorialComponent.PrepareSecondSkill();
                break;
            case 37:
                _tutorialComponent.StopBattle();
                EnableTouch();
                break;
            case 41:
                DisableTouch();
                _tutorialComponent.ResumeBattleUntilSkillRecovery();
                break;
            case 45:
                _tutorialComponent.StopBattle();
                EnableTouch();
                break;
            // -1 matches no key, so showStepByID has already hidden every step.
            case -1:
                _tutorialComponent.ResumeBattle();
                DisableTouch();
                uiCamera.cullingMask = 1 << Config.LAYER_NONE;
                break;
            default:
                break;
        }
    }

    public void FinishTutorialStep(int ppt_id)
    {
        Singleton<TimeManager>.Instance.Resume();
    }

    private void Init()
    {
        for (int i = 0, n = _step.Length; i < n; i ++)
        {
            _stepDic[_step[i]] = Steps[i];
        }
    }

    private void showStepByID(int id)
    {
        foreach (var ii in _stepDic.Keys)
        {
            if (ii == id)
            {
                _stepDic[ii].SetActive(true);
            }
            else
            {
                _stepDic[ii].SetActive(false);
            }
        }
    }

    private int getNext(int id)
    {
        var pos = Array.IndexOf(_step, id);
        // Both the last id and an unlisted id give -1.
        if (pos >= 0 && pos+1 < _step.Length) return _step[pos + 1];
        return -1;
    }

    private void DisableTouch()
    {
        // Only LAYER_NONE receives UI events, so taps on other layers are ignored until
        // EnableTouch restores LAYER_DEFAULT.
        uiCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
	}

    private void EnableTouch()
    {
        uiCamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_DEFAULT;
    }
}
