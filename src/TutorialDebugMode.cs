/*
 * Lets a developer start the tutorial from a chosen stage. setDebug turns tutorial mode on or off
 * from skipTutorial. StartTutorial sets BattleSelectedModel to field 1, world 1, writes the step,
 * order, ppt_id and serif_id values that the stage expects into TutorialManager's statics, and
 * switches to that stage's page. Battle stages first go through loadingTipsLoadTask, which
 * requests a tips image, loads it in the background and only then switches to the battle scene.
 * Several enum values share a case and start the same stage.
 */
using UnityEngine;
using System;

public class TutorialDebugMode : MonoBehaviour
{
    public bool debugMode = false;
    /// <summary>
    /// Read only by setDebug; StartTutorial ignores it.
    /// </summary>
    public bool skipTutorial = false;
    /// <summary>
    /// Selects the case StartTutorial runs; it is Step2 unless set otherwise.
    /// </summary>
    public TutorialStep StartFrom = TutorialStep.Step2;

    /// <summary>
    /// Values start at 1, so each StepN has the integer value N.
    /// </summary>
    public enum TutorialStep
    {
        Step1 = 1,
        Step2,
        Step3,
        Step4,
        Step5,
        Step6,
        Step7,
        Step8,
        Step9,
        Step10,
        Step11,
        Step12,
        Step13,
        Step14,
        Step15,
        Step16,
        Step17,
        Step18,
        Step19,
        Step20,
        Step21,
        Step22,
        Step23,
        Step24,
        Step25,
        Step26,
        Step27,
        Step28,
        Step29,
        Step30,
        Step31,
        Step32,
        Step33,
        Step34,
        Step35,
        Step36,
        Step37,
        Step38,
        Step39,
        Step40,
        Step41,
        Step42,
        Step43,
        Step44,
        Step45,
        Step46,
        Step47,
        Step48,
        Step49,
        Step50,
        Step51,
        Step52,
        Step53,
        Step54,
        Step55,
        Step56,
        Step57,
        Step58,
        Step59,
        Step60,
        Step61,
        Step62,
        Step63,
        Step64,
        Step65,
        Step66,
        Step67,
	}

    // Use this for initialization
    void Start ()
    {
    
	}
    
    /// <summary>
    /// Sets inTutorial to the opposite of skipTutorial. It opens no page, so StartTutorial has to
    /// be called separately.
    /// </summary>
    public void setDebug()
    {
        if (skipTutorial)
        {
            // switch mode to ommit tutorial
            TutorialManager.inTutorial = false;
        }
        else
        {
            // otherwise switch to tutorial mode
            TutorialManager.inTutorial = true;
        }
    }

    public void StartTutorial()
    {
        // Field and world start at 1 for every stage; only Step62 to Step64 change them, to 2 and
        // 0.
        BattleSelectedModel dummyData = BattleSelectedModel.Get();
        dummyData.fieldId = 1;
        dummyData.worldId = 1;
        // Stays 0 for stages that are not battles. Battle cases set it before building the
        // callback that reads it. The lambda captures the variable, and nothing writes it after
        // the case, so the callback sees that case's quest id.
        var quest_id = 0;
        // There is no default, so Step67, which has no case, only leaves the field and world
        // values set above and switches no page.
        switch(StartFrom){
            case TutorialStep.Step1:
                // Only step is written here; order, ppt_id and serif_id keep whatever values they
                // already hold.
                TutorialManager.step = 1;
                PageSwitchManager.Instance.SwitchPage("tutorial_opening_page", PageSwitchManager.Effect.Fade, PageSwitchManager.LoadType.Normal, new TutorialOpeningPagePretask(), null);
                break;
            case TutorialStep.Step2:
                TutorialManager.step = 2;
                TutorialManager.order = 1;
                // ppt_id 11 with order 1 starts the conversation page at TutorialStart status.
                TutorialManager.ppt_id = 11;
                PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Loading,
                         PageSwitchManager.LoadType.Normal, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.TutorialStart, false));
                break;

            case TutorialStep.Step3:
                TutorialManager.step = 3;
                TutorialManager.order = -1;
                // 30 is the first id in TutorialBattleBasicPageController's _step list, so the
                // battle overlay begins at its first step.
                TutorialManager.ppt_id = 30;
                quest_id = 90001;
                // The tips request carries quest step 1. The scene switch happens inside the
                // callback, after the tips image has loaded or been skipped.
                loadingTipsLoadTask(BattleType.NORMAL, quest_id, 1, () =>
                {
                    PageSwitchManager.Instance.SwitchScene("battle_scene", "battle_page", PageSwitchManager.Effect.Loading,
                              new BattleTutorialPreTask(quest_id));
                });
                break;
            case TutorialStep.Step4:
                // Resumes the conversation after the first battle, at order 18 and ppt_id 47.
                TutorialManager.step = 4;
                TutorialManager.order = 18;
                TutorialManager.ppt_id = 47;
                PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Loading,
                    PageSwitchManager.LoadType.Normal, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.FirstBattleEnd, false));
                break;
            case TutorialStep.Step5:
                TutorialManager.step = 4;
                TutorialManager.order = 26;
                TutorialManager.ppt_id = 54;
                PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Loading,
                    PageSwitchManager.LoadType.Normal, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.NameInputEnd, false));
                break;
            case TutorialStep.Step6:
                TutorialManager.step = 6;
                // Unlike Step3, ppt_id is not written here, so the battle page starts from the
                // value left by earlier steps.
                TutorialManager.order = -1;
                quest_id = 90002;
                loadingTipsLoadTask(BattleType.NORMAL, quest_id, 1, () =>
                {
                    PageSwitchManager.Instance.SwitchScene("battle_scene", "battle_page", PageSwitchManager.Effect.Loading,
                              new BattleTutorialPreTask(quest_id));
                });
                break;
            // The area page stages from here to Step17 write only step and order; ppt_id and
            // serif_id keep their values.
            case TutorialStep.Step7:
                TutorialManager.step = 7;
                TutorialManager.order = 63;

                PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading,
                                PageSwitchManager.LoadType.Normal, new AreaPagePretask(1, 1, false));
                break;
            case TutorialStep.Step8:
                TutorialManager.step = 8;
                TutorialManager.order = 98;

                PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading,
                                PageSwitchManager.LoadType.Normal, new AreaPagePretask(1, 1, false));
                break;
            case TutorialStep.Step9:
                TutorialManager.step = 9;
                TutorialManager.order = -1;
                // The chained assignment gives 90003 to both questId and the local. questStepId 1
                // matches the quest step passed to the tips request below.
                quest_id = dummyData.questId = 90003;
                dummyData.questStepId = 1;
                quest_id = 90003;
                // Same loading path as Step3 and Step6, only with a different quest id.
                loadingTipsLoadTask(BattleType.NORMAL, quest_id, 1, () =>
                {
                    PageSwitchManager.Instance.SwitchScene("battle_scene", "battle_page", PageSwitchManager.Effect.Loading,
                         new BattleTutorialPreTask(quest_id));
                });
                break;
            // Step10 and Step11 both start stage 10.
            case TutorialStep.Step10:
            case TutorialStep.Step11:
                TutorialManager.step = 10;
                TutorialManager.order = 142;

                PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading,
                                PageSwitchManager.LoadType.Normal, new AreaPagePretask(1, 1, false));
                break;
            case TutorialStep.Step12:
                TutorialManager.step = 12;
                // Unlike the other battle cases, order is set to 148 here rather than -1.
                TutorialManager.order = 148;
                quest_id = dummyData.questId = 90004;
                dummyData.questStepId = 1;
                quest_id = 90004;
                loadingTipsLoadTask(BattleType.NORMAL, quest_id, 1, () =>
                {
                    PageSwitchManager.Instance.SwitchScene("battle_scene", "battle_page", PageSwitchManager.Effect.Loading,
                                new BattleTutorialPreTask(quest_id));
                });
                break;
            case TutorialStep.Step13:
                TutorialManager.step = 13;
                TutorialManager.order = 156;

                PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading,
                                PageSwitchManager.LoadType.Normal, new AreaPagePretask(1, 1, false));
                break;
            case TutorialStep.Step14:
                TutorialManager.step = 14;
                TutorialManager.order = 170;

                // Opens the summon top page with Clean load and a null first argument.
                PageSwitchManager.Instance.SwitchPage("summon_top_page", PageSwitchManager.Effect.Loading,
                                PageSwitchManager.LoadType.Clean, new SummonTopPagePretask(null, false));
                break;
            case TutorialStep.Step15:
                TutorialManager.step = 15;
                TutorialManager.order = 173;

                PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading,
                                PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1, false));
                break;
            // Step15 and Step16 differ only in the step value; both use order 173 and the area
            // page.
            case TutorialStep.Step16:
                TutorialManager.step = 16;
                TutorialManager.order = 173;

                PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading,
                                PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1, false));
                break;
            case TutorialStep.Step17:
                TutorialManager.step = 17;
                TutorialManager.order = 180;

                PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading,
                                PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1, false));
                break;
            case TutorialStep.Step18:
            case TutorialStep.Step19:
                TutorialManager.step = 18;
                // From here on, most stages write a serif_id and reset order to 1.
                TutorialManager.serif_id = 10001;
                TutorialManager.order = 1;

                PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading,
                                PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1, false));
                break;
            case TutorialStep.Step20:
            case TutorialStep.Step21:
            case TutorialStep.Step22:
            case TutorialStep.Step23:
            case TutorialStep.Step24:
                // Step20 to Step24 all collapse to stage 24, with ppt_id 331.
                TutorialManager.step = 24;
                TutorialManager.serif_id = 10005;
                TutorialManager.order = 1;
                TutorialManager.ppt_id = 331;
                PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading,
                                PageSwitchManager.LoadType.Clean, new AreaPagePretask(1, 1, false));
                break;
            case TutorialStep.Step25:
            case TutorialStep.Step26:
                // Only step is written; order, serif_id and ppt_id keep their current values.
                TutorialManager.step = 25;

                PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal,
                                new HomePagePretask(true));
                break;
            case TutorialStep.Step27:
            case TutorialStep.Step28:
            case TutorialStep.Step29:
                // The stages from here to Step61 follow one pattern. Each group writes its first
                // enum value as step, sets a serif_id and order 1, and opens the home page.
                TutorialManager.step = 27;
                TutorialManager.serif_id = 10007;
                TutorialManager.order = 1;
                PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));
                break;
            case TutorialStep.Step30:
            case TutorialStep.Step31:
            case TutorialStep.Step32:
                TutorialManager.step = 30;
                TutorialManager.serif_id = 10009;
                TutorialManager.order = 1;
                PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));
                break;
            case TutorialStep.Step33:
            case TutorialStep.Step34:
                TutorialManager.step = 33;
                TutorialManager.serif_id = 10011;
                TutorialManager.order = 1;
                PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));
                break;
            case TutorialStep.Step35:
            case TutorialStep.Step36:
            case TutorialStep.Step37:
                TutorialManager.step = 35;
                TutorialManager.serif_id = 10013;
                TutorialManager.order = 1;
                PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));
                break;
            case TutorialStep.Step38:
            case TutorialStep.Step39:
            case TutorialStep.Step40:
                TutorialManager.step = 38;
                TutorialManager.serif_id = 10015;
                TutorialManager.order = 1;
                PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));
                break;
            case TutorialStep.Step41:
                TutorialManager.step = 41;
                TutorialManager.serif_id = 10017;
                TutorialManager.order = 1;
                PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));
                break;
            case TutorialStep.Step42:
            case TutorialStep.Step43:
            case TutorialStep.Step44:
                TutorialManager.step = 42;
                TutorialManager.serif_id = 10017;
                TutorialManager.order = 1;
                PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));
                break;
            case TutorialStep.Step45:
            case TutorialStep.Step46:
            case TutorialStep.Step47:
                TutorialManager.step = 45;
                TutorialManager.serif_id = 10019;
                TutorialManager.order = 1;
                PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));
                break;
            case TutorialStep.Step48:
            case TutorialStep.Step49:
            case TutorialStep.Step50:
                TutorialManager.step = 48;
                TutorialManager.serif_id = 10021;
                TutorialManager.order = 1;
                PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));
                break;
            case TutorialStep.Step51:
            case TutorialStep.Step52:
                TutorialManager.step = 51;
                TutorialManager.serif_id = 10023;
                TutorialManager.order = 1;
                PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));
                break;
            case TutorialStep.Step53:
            case TutorialStep.Step54:
            case TutorialStep.Step55:
                TutorialManager.step = 53;
                TutorialManager.serif_id = 10025;
                TutorialManager.order = 1;
                PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));
                break;
            case TutorialStep.Step56:
            case TutorialStep.Step57:
            case TutorialStep.Step58:
                TutorialManager.step = 56;
                TutorialManager.serif_id = 10027;
                TutorialManager.order = 1;
                PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));
                break;
            case TutorialStep.Step59:
            case TutorialStep.Step60:
            case TutorialStep.Step61:
                TutorialManager.step = 59;
                TutorialManager.serif_id = 10029;
                TutorialManager.order = 1;
                PageSwitchManager.Instance.SwitchPage("home_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new HomePagePretask(true));
                break;
            case TutorialStep.Step62:
            case TutorialStep.Step63:
            case TutorialStep.Step64:
                // Re-reads the model and sets field 2, world 0, the same pair passed to
                // AreaPagePretask below.
                dummyData = BattleSelectedModel.Get();
                dummyData.fieldId = 2;
                dummyData.worldId = 0;
                TutorialManager.step = 62;
                TutorialManager.serif_id = 10031;
                TutorialManager.order = 1;
                PageSwitchManager.Instance.SwitchPage("area_page", PageSwitchManager.Effect.Loading,
                                PageSwitchManager.LoadType.Clean, new AreaPagePretask(2, 0, false));
                break;
            case TutorialStep.Step65:
                TutorialManager.step = 65;
                // The static BGM choice is set before switching, so the value is in place when the
                // pentagram page loads.
                PentagramPageController.pentagramBGMToPlay = 1;
                PageSwitchManager.Instance.SwitchPage("tutorial_pentagram_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Clean, new TutorialPentagramPagePretask());
                break;
            case TutorialStep.Step66:
                TutorialManager.step = 66;
                TutorialManager.serif_id = 10032;
                // The last stage uses order 45 with the LastStepStart status.
                TutorialManager.order = 45;
                PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Loading,
                         PageSwitchManager.LoadType.Clean, new TutorialConversationPagePretask(TutorialManager.TutorialStatus.LastStepStart, false));
                break;

        }
    }

    /// <summary>
    /// Builds one server request for loading tips and runs callback once a response arrives.
    /// battleType, questId and questStep reach the request through SetParam.
    /// </summary>
    private void loadingTipsLoadTask(BattleType battleType, int questId, int questStep, Action callback)
    {
        // The group task here holds a single LoadingTipsRequest, whose handler receives the
        // LoadingTipsModel.
        var task = new GroupConnectionTask();
        task.AddRequestToServer<LoadingTipsRequest, LoadingTipsModel>(
            (model) =>
            {
                // With no model the callback runs at once, so the battle still starts, just
                // without a tips image.
                if (model != null)
                {
                    // The image name is the model's imageName plus ".jpg" under loading/tips.
                    BackgroundLoader.AddTexture("loading/tips", model.imageName + ".jpg", true);
                    // The callback runs only after the background load finishes.
                    BackgroundLoader.StartLoad(()=>{callback();});
                }
                else
                {
                    callback();
                }
            },
            false
        ).SetParam(battleType, questId, questStep);
        // The request goes out only once the task is enqueued, and the page switch happens in its
        // handler, so StartTutorial returns before any battle scene loads.
        task.Enqueue(PageSwitchManager.Effect.PretaskNone);
    }
}
