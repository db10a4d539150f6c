/*
 * Tracks the player's place in the scripted tutorial in static fields and answers questions about
 * it for the rest of the game. Callers report progress with a TutorialStatus. SetTutorialStatus
 * turns it into a step, order, ppt_id and serif_id, updates inTutorial by comparing step with
 * lastStep, and sends the step to the server's save_step endpoint. A few help statuses instead
 * write one-off flags to PlayerPrefs. GetTutorialConversationInfo maps a status to a three-number
 * conversation entry. The Is* predicates and Can* gates read step and inTutorial to decide which
 * tutorial scene is active and which screens and actions are unlocked.
 */
using UnityEngine;
using GameDataEditor;
using Master;
using System;

public class TutorialManager : Singleton<TutorialManager> {

	/// <summary>
	/// PlayerPrefs keys for one-off help flags. SetTutorialStatus writes 0 or 1 to them, and a
	/// missing key reads as 0, so the matching Is* check treats that help as not yet shown.
	/// </summary>
	private const string TUTORIAL_UNIT_DETAIL_STATUS = "tutorial_unit_detail_status";
	private const string TUTORIAL_ENHANCEMENT_HELP_STATUS = "tutorial_enhancement_help_status";
	private const string TUTORIAL_EVOLUTION_HELP_STATUS = "tutorial_evolution_help_status";

    /// <summary>
    /// Starts false, so until a status is applied every Is* check returns false and every Can* gate
    /// returns true. Each mapped status recomputes it from step.
    /// </summary>
    public static bool inTutorial = false;

    /// <summary>
    /// The value every Is* and Can* check compares against. It is overwritten as given rather than
    /// only raised, so applying FirstQuestFriendSelectStart (16) after FirstQuestStart (18) moves
    /// it back.
    /// </summary>
    public static int step;
    /// <summary>
    /// Set alongside step. For the early statuses it often equals the second number
    /// GetTutorialConversationInfo returns for the same status (FirstBattleEnd: 18 in both).
    /// </summary>
    public static int order;
    /// <summary>
    /// Set together with step by every mapped status; SetTutorialPptId can also change it alone,
    /// without a save.
    /// </summary>
    public static int ppt_id;

    /// <summary>
    /// Defaults to 1. Every status mapped without a fourth argument (the early ones and
    /// SixthBattleEnd) resets it to 1.
    /// </summary>
    public static int serif_id = 1;
    public static int firstStep = 1;
    /// <summary>
    /// Last step that still counts as inside the tutorial.
    /// </summary>
    public static int lastStep = 66;

	public static int showingPpt = -1;

	/// <summary>
	/// One-shot hook for the next save_step request. When it is set, UpdateTutorialStep hands the
	/// request to it instead of APIManager and then clears it. Statuses that never reach
	/// UpdateTutorialStep (the PlayerPrefs cases and the default) leave it set for the next step
	/// save.
	/// </summary>
	public static System.Action<APIRequestBase> ApiRequest;

	private static Action me;

	/// <summary>
	/// IsFirstUnitDetail offers the unit detail guide during the tutorial only once step is above
	/// this value.
	/// </summary>
	public static readonly int tutorialLastStepBeforeUnitStoryPossible = 22;

    #region TutorialStatus

    /// <summary>
    /// Progress events that callers report. Not every member has a case in SetTutorialStatus or
    /// GetTutorialConversationInfo, and a member without one only logs an error there.
    /// </summary>
    public enum TutorialStatus
    {
        TutorialStart,
        FirstBattleStart,
        FirstBattleEnd,
        NameInputStart,
        NameInputEnd,
        BeforeSecondBattleStart,
        BeforeSecondBattleEnd,
        SecondBattleStart,
		SecondBattleEnd,
        BeforeThirdBattleStart,
        BeforeThirdBattleEnd,
        ThirdBattleStart,
        ThirdBattleEnd,
        FourthBattleStart,
        FourthBattleEnd,
        AfterFourthBattleStart,
        AfterFourthBattleEnd,
        FirstNormalSummonStart,
        FirstNormalSummonEnd,
        FirstPartySelectStart,
        FirstPartySelectEnd,
        FirstQuestStart,
        FirstQuestEnd,
        FirstQuestFriendSelectStart,
        FirstQuestFriendSelectEnd,
        FifthBattleStart,
        FifthBattleEnd,
        FirstEnhancementStart,
        FirstEnhancementEnd,
        SixthBattleStart,
        SixthBattleEnd,
        ReleaseMaterialStart,
        ReleaseMaterialEnd,
        SecondQuestStart,
        SecondQuestEnd,
        SeventhBattleStart,
        SeventhBattleEnd,
        AfterLizaTownBattleStart,
        AfterLizaTownBattleEnd,
        FirstEvolutionStart,
        FirstEvolutionEnd,
        ReleaseFirstMapStart,
        ReleaseFirstMapEnd,
        ReleaseFirstMapEndAfterTutorial,
        Step22_23BattleStart,
        Step22_23BattleEnd,
        Step24_26BattleStart,
        Step24_26BattleEnd,
        Step27_29BattleStart,
        Step27_29BattleEnd,
        Step30_32BattleStart,
        Step30_32BattleEnd,
        Step33_34BattleStart,
        Step33_34BattleEnd,
        Step35_37BattleStart,
        Step35_37BattleEnd,
        Step38_40BattleStart,
        Step38_40BattleEnd,
        FirstMaterialStart,
        FirstMaterialEnd,
        Step42_44BattleStart,
        Step42_44BattleEnd,
        Step45_47BattleStart,
        Step45_47BattleEnd,
        Step48_50BattleStart,
        Step48_50BattleEnd,
        Step51_52BattleStart,
        Step51_52BattleEnd,
        Step53_55BattleStart,
        Step53_55BattleEnd,
        Step56_58BattleStart,
        Step56_58BattleEnd,
        Step59_61BattleStart,
        Step59_61BattleEnd,
        Step62_64BattleStart,
        Step62_64BattleEnd,
        PentagramStart,
        PentagramEnd,
        LastStepStart,
        LastStepEnd,
        FirstUnitDetailStart,
        FirstUnitDetailEnd,
        FirstEnhancementHelpStart,
        FirstEnhancementHelpEnd,
        FirstEvolutionHelpStart,
        FirstEvolutionHelpEnd,
    }

    #endregion

    #region TutorialStep

    /// <summary>
    /// Stores the four values, derives inTutorial from step, then saves the step. The fields change
    /// before the request is sent, so checks see the new step at once, whatever the server returns.
    /// The parameters share the static fields' names, which is why each assignment is qualified
    /// with TutorialManager.
    /// </summary>
    private static void SetTutorialStatus(int step, int order, int ppt_id, int serif_id = 1)
    {
		TutorialManager.step = step;
		TutorialManager.order = order;
		TutorialManager.ppt_id = ppt_id;
		TutorialManager.serif_id = serif_id;

        // Example: step 67 (LastStepEnd) is above lastStep 66 and ends the tutorial, while step 66
        // (PentagramEnd) keeps it running.
        if (step > lastStep)
        {
            inTutorial = false;
        }
        else
        {
            inTutorial = true;
        }
        // Runs for every mapped status, including the final one, so the server also receives step
        // 67 when the tutorial ends.
        UpdateTutorialStep(step);
    }

    private static void UpdateTutorialStep(int step)
    {
        // Example: step 24 builds the path /tutorial/save_step?step=24, and the response is read
        // as UserDataRes.
        var req = MsgPackDataAPI.CreateConnection<UserDataRes>("/tutorial/save_step?step=" + step, null);

		// With no hook the connection starts directly. With a hook the caller decides how the
		// request runs, and clearing it stops the hook from capturing later, unrelated saves.
		if(ApiRequest == null){
			Singleton<APIManager>.Instance.StartConnection(req);
		}else{
			ApiRequest(req);
			ApiRequest = null;
		}
	}

	/// <summary>
	/// Changes only ppt_id; step, inTutorial and the server are left untouched.
	/// </summary>
	public static void SetTutorialPptId(int ppt_id){
		TutorialManager.ppt_id = ppt_id;
	}

	/// <summary>
	/// Sets the hook before mapping the status, so the save_step request made by this call goes
	/// through apiRequest.
	/// </summary>
	public static void SetTutorialStatus(TutorialStatus status, System.Action<APIRequestBase> apiRequest){
		ApiRequest = apiRequest;

		SetTutorialStatus(status);
	}

    /// <summary>
    /// Maps each status to fixed (step, order, ppt_id, serif_id) values. Several statuses share a
    /// tuple; for example FirstQuestEnd, FifthBattleEnd and FirstEnhancementStart all give (17,
    /// 180, 225), so reporting any of them leaves the same state.
    /// </summary>
    public static void SetTutorialStatus(TutorialStatus status)
    {
        switch (status)
        {
            case TutorialStatus.TutorialStart:
			SetTutorialStatus( 2, 1, 11);
                break;
            case TutorialStatus.FirstBattleStart:
			SetTutorialStatus( 3, -1, 30);
                break;
            case TutorialStatus.FirstBattleEnd:
			SetTutorialStatus( 4, 18, 47);
                break;
            case TutorialStatus.NameInputStart:
            // Both name input statuses store the same values.
            case TutorialStatus.NameInputEnd:
			SetTutorialStatus( 4, 26, 53);
                break;
            case TutorialStatus.BeforeSecondBattleStart:
			SetTutorialStatus( 5, 44, 71);
                break;
            case TutorialStatus.BeforeSecondBattleEnd:
			SetTutorialStatus( 6, 63, 89);
                break;
            case TutorialStatus.SecondBattleStart:
			SetTutorialStatus( 6, 63, 90);
                break;
            case TutorialStatus.SecondBattleEnd:
			SetTutorialStatus( 7, 63, 90);
                break;
            case TutorialStatus.BeforeThirdBattleStart:
			SetTutorialStatus( 8, 98, 128);
                break;
            case TutorialStatus.BeforeThirdBattleEnd:
			SetTutorialStatus( 9, 127, 152);
                break;
            case TutorialStatus.ThirdBattleStart:
			SetTutorialStatus( 9, 127, 153);
                break;
            case TutorialStatus.ThirdBattleEnd:
			SetTutorialStatus( 10, 127, 153);
                break;
            case TutorialStatus.FourthBattleStart:
			SetTutorialStatus( 12, 148, 174);
                break;
            case TutorialStatus.FourthBattleEnd:
			SetTutorialStatus( 13, 156, 193);
                break;
            case TutorialStatus.FirstNormalSummonStart:
			SetTutorialStatus( 14, 170, 205);
                break;
            case TutorialStatus.FirstNormalSummonEnd:
			SetTutorialStatus( 14, 172, 211);
                break;
            case TutorialStatus.FirstPartySelectStart:
			SetTutorialStatus( 15, 173, 212);
                break;
            case TutorialStatus.FirstPartySelectEnd:
			SetTutorialStatus( 16, 173, 217);
                break;
            case TutorialStatus.FirstQuestStart:
			SetTutorialStatus( 18, 183, 233);
                break;
            case TutorialStatus.FirstQuestFriendSelectStart:
			SetTutorialStatus( 16, 175, 222);
                break;
            case TutorialStatus.FirstQuestEnd:
			SetTutorialStatus( 17, 180, 225);
                break;
            case TutorialStatus.FifthBattleEnd:
			SetTutorialStatus( 17, 180, 225);
                break;
            case TutorialStatus.FirstEnhancementStart:
			SetTutorialStatus( 17, 180, 225);
                break;
            case TutorialStatus.FirstEnhancementEnd:
			SetTutorialStatus( 18, 183, 233);
                break;
            case TutorialStatus.SecondQuestStart:
			// First status to pass a serif_id above 1. From here on order mostly restarts at 1 and
			// the fourth argument carries the progress.
			SetTutorialStatus( 18, 1, 235, 10001); 
                break;
            case TutorialStatus.SixthBattleEnd:
			SetTutorialStatus( 19, 186, 238);
                break;
            case TutorialStatus.SecondQuestEnd:
			SetTutorialStatus( 20, 1, 266, 10002);
                break;
            case TutorialStatus.AfterLizaTownBattleStart:
			SetTutorialStatus( 20, 1, 266, 10002);
                break;
            case TutorialStatus.FirstEvolutionStart:
			SetTutorialStatus( 24, 1, 331, 10005);
                break;
            case TutorialStatus.FirstEvolutionEnd:
			SetTutorialStatus( 24, 8, 278, 10002);
                break;
            case TutorialStatus.ReleaseFirstMapStart:
			SetTutorialStatus( 24, 1, 300, 10003);
                break;
            case TutorialStatus.ReleaseFirstMapEnd:
			SetTutorialStatus( 24, 1, 331, 10005);
                break;
            case TutorialStatus.Step22_23BattleStart:
			SetTutorialStatus( 24, 1, 284, 10003);
                break;
            case TutorialStatus.Step22_23BattleEnd:
			SetTutorialStatus( 24, 1, 331, 10004);
                break;
			case TutorialStatus.Step24_26BattleStart:
			SetTutorialStatus( 24, 1, 333, 10005);
                break;
            // Sits among the step 24 cases but sets step 25, between ReleaseFirstMapEnd's 24 and
            // Step24_26BattleEnd's 27.
            case TutorialStatus.ReleaseFirstMapEndAfterTutorial:
            SetTutorialStatus(25, 1, 352, 10006);
                break;
			case TutorialStatus.Step24_26BattleEnd:
			SetTutorialStatus( 27, 1, 352, 10006);
                break;
			case TutorialStatus.Step27_29BattleStart:
			SetTutorialStatus( 27, 1, 353, 10007);
                break;
			case TutorialStatus.Step27_29BattleEnd:
			SetTutorialStatus( 30, 1, 380, 10008);	
                break;
			case TutorialStatus.Step30_32BattleStart:
			SetTutorialStatus( 30, 1, 381, 10009);
                break;
			case TutorialStatus.Step30_32BattleEnd:
			SetTutorialStatus( 33, 1, 414, 10010);	
                break;
			case TutorialStatus.Step33_34BattleStart:
			SetTutorialStatus( 33, 1, 370, 10011);
                break;
			case TutorialStatus.Step33_34BattleEnd:
			SetTutorialStatus( 35, 1, 370, 10012);	
                break;
			case TutorialStatus.Step35_37BattleStart:
			SetTutorialStatus( 35, 1, 398, 10013);
                break;
			case TutorialStatus.Step35_37BattleEnd:
			SetTutorialStatus( 38, 1, 398, 10014);
                break;
			case TutorialStatus.Step38_40BattleStart:
			SetTutorialStatus( 38, 1, 406, 10015);
                break;
			case TutorialStatus.Step38_40BattleEnd:
			SetTutorialStatus( 41, 1, 406, 10016);
                break;
			case TutorialStatus.FirstMaterialStart:
                MsgPackDataAPI req = MsgPackDataAPI.CreateConnection<TutorialMateriaRes>("/tutorial/enableMateria", null);
                Singleton<BasicConnectionUtility>.Instance.StartConnection(req, () =>
                {
				    SetTutorialStatus( 41, 1, 414, 10017);	
                }, PageSwitchManager.Effect.None);
                break;
			case TutorialStatus.FirstMaterialEnd:
			SetTutorialStatus( 42, 1, 423, 10017);
                break;
			case TutorialStatus.Step42_44BattleStart:
			SetTutorialStatus( 42, 1, 450, 10017);
                break;
			case TutorialStatus.Step42_44BattleEnd:
			SetTutorialStatus( 45, 1, 450, 10018);
                break;
			case TutorialStatus.Step45_47BattleStart:
			SetTutorialStatus( 45, 1, 468, 10019);	
                break;
			case TutorialStatus.Step45_47BattleEnd:
			SetTutorialStatus( 48, 1, 468, 10020);	
                break;
			case TutorialStatus.Step48_50BattleStart:
			SetTutorialStatus( 48, 1, 474, 10021);	
                break;
			case TutorialStatus.Step48_50BattleEnd:
			SetTutorialStatus( 51, 1, 474, 10022);
                break;
			case TutorialStatus.Step51_52BattleStart:
			SetTutorialStatus( 51, 1, 494, 10023);
                break;
			case TutorialStatus.Step51_52BattleEnd:
			SetTutorialStatus( 53, 1, 494, 10024);
                break;
			case TutorialStatus.Step53_55BattleStart:
			SetTutorialStatus( 53, 1, 515, 10025);
                break;
			case TutorialStatus.Step53_55BattleEnd:
			SetTutorialStatus( 56, 1, 515, 10026);
                break;
			case TutorialStatus.Step56_58BattleStart:
			SetTutorialStatus( 56, 1, 532, 10027);
                break;
			case TutorialStatus.Step56_58BattleEnd:
			SetTutorialStatus( 59, 1, 532, 10028);
                break;
			case TutorialStatus.Step59_61BattleStart:
			SetTutorialStatus( 59, 1, 556, 10029);
                break;
			case TutorialStatus.Step59_61BattleEnd:
			SetTutorialStatus( 62, 1, 556, 10030);
                break;
			case TutorialStatus.Step62_64BattleStart:
			SetTutorialStatus( 62, 1, 574, 10031);
                break;
			case TutorialStatus.Step62_64BattleEnd:
			SetTutorialStatus( 65, 1, 574, 10032);
                break;
			case TutorialStatus.PentagramStart:
			SetTutorialStatus( 65, 15, 592, 10032);
                break;
			case TutorialStatus.PentagramEnd:
			SetTutorialStatus( 66, 46, 621, 10032);
                break;
			case TutorialStatus.LastStepStart:
			SetTutorialStatus( 66, 46, 621, 10032);
                break;
			case TutorialStatus.LastStepEnd:
			// Step 67 exceeds lastStep, so this status clears inTutorial; serif_id goes back to 1.
			SetTutorialStatus( 67, 1, 658, 1);
                break;
			case TutorialStatus.FirstUnitDetailStart:
				// Writing 0 resets the flag, so IsFirstUnitDetail can report the guide again. Like
				// the other PlayerPrefs cases it changes neither step nor inTutorial and sends no
				// request.
				PlayerPrefs.SetInt(TUTORIAL_UNIT_DETAIL_STATUS, 0);
				PlayerPrefs.Save();
				break;
			case TutorialStatus.FirstUnitDetailEnd:
				PlayerPrefs.SetInt(TUTORIAL_UNIT_DETAIL_STATUS, 1);
				PlayerPrefs.Save();
				break;
			case TutorialStatus.FirstEnhancementHelpEnd:
				PlayerPrefs.SetInt(TUTORIAL_ENHANCEMENT_HELP_STATUS, 1);
				PlayerPrefs.Save();
				break;
			case TutorialStatus.FirstEvolutionHelpEnd:
				PlayerPrefs.SetInt(TUTORIAL_EVOLUTION_HELP_STATUS, 1);
				PlayerPrefs.Save();
				break;
            default:
                // Unmapped statuses, such as FifthBattleStart or FirstEnhancementHelpStart, only
                // log; step, inTutorial and ApiRequest stay as they were.
                Debug.LogError("This status info is not set!" + "Status:" + status);
                break;
        }
    }

    /// <summary>
    /// Returns a new three-int array for a status's conversation. The first number usually equals
    /// the serif_id SetTutorialStatus stores for the same status (Step22_23BattleEnd: 10004 in
    /// both), and the second never exceeds the third. Unlisted statuses log an error and get {1, 1,
    /// 1}, so callers always receive three elements.
    /// </summary>
    public static int[] GetTutorialConversationInfo(TutorialStatus status)
    {
        switch (status)
        {
            case TutorialStatus.TutorialStart:
                return new int[] { 1, 1, 17 };
            case TutorialStatus.FirstBattleEnd:
                return new int[] { 1, 18, 25 };
            case TutorialStatus.NameInputEnd:
                return new int[] { 1, 26, 43 };
            case TutorialStatus.BeforeSecondBattleStart:
                return new int[] { 1, 44, 62 };
			case TutorialStatus.SecondBattleEnd:
				return new int[] { 1, 63, 100 };
            case TutorialStatus.BeforeThirdBattleStart:
                return new int[] { 1, 98, 126 };
            case TutorialStatus.ThirdBattleEnd:
				return new int[] { 1, 127, 147 };
            case TutorialStatus.FourthBattleStart:
                return new int[] { 1, 148, 155 };
            case TutorialStatus.FourthBattleEnd:
				return new int[] { 1, 156, 179 };
            case TutorialStatus.FirstNormalSummonStart:
                return new int[] { 1, 170, 172 };
            case TutorialStatus.FirstNormalSummonEnd:
                return new int[] { 1, 172, 172 };
            case TutorialStatus.FirstPartySelectStart:
				return new int[] { 1, 173, 185 };
            case TutorialStatus.FirstPartySelectEnd:
                return new int[] { 1, 173, 173 };
            case TutorialStatus.FirstQuestStart:
				return new int[] { 1, 174, 185 };
            case TutorialStatus.FirstQuestFriendSelectStart:
                return new int[] { 1, 175, 179 };
			case TutorialStatus.FirstEnhancementStart:
				case TutorialStatus.FirstEnhancementEnd:
				return new int[] { 1, 180, 185 };
            case TutorialStatus.SixthBattleEnd:
				return new int[] { 1, 186, 193 };
            case TutorialStatus.AfterLizaTownBattleStart:
                return new int[] { 10002, 1, 7 };
            case TutorialStatus.FirstEvolutionStart:
            // These three statuses share one entry even though SetTutorialStatus gives them
            // different serif_id values (10005, 10002, 10003).
            case TutorialStatus.FirstEvolutionEnd:
            	case TutorialStatus.ReleaseFirstMapStart:
				return new int[] { 10002, 8, 12 };
            case TutorialStatus.Step22_23BattleStart:
                return new int[] { 10003  , 1, 12 };
            case TutorialStatus.Step22_23BattleEnd:
                return new int[] { 10004  , 1, 37 };
            case TutorialStatus.Step24_26BattleStart:
                return new int[] { 10005  , 1, 9 };
			case TutorialStatus.Step24_26BattleEnd:
                return new int[] { 10006 , 1, 9 };
			case TutorialStatus.Step27_29BattleStart:
                return new int[] { 10007 , 1, 3 };
			case TutorialStatus.Step27_29BattleEnd:
                return new int[] { 10008 , 1, 2 };
			case TutorialStatus.Step30_32BattleStart:
                return new int[] { 10009 , 1, 3 };
			case TutorialStatus.Step30_32BattleEnd:
                return new int[] { 10010 , 1, 4 };
			case TutorialStatus.Step33_34BattleStart:
                return new int[] { 10011 , 1, 14 };
			case TutorialStatus.Step33_34BattleEnd:
                return new int[] { 10012 , 1, 13 };
			case TutorialStatus.Step35_37BattleStart:
                return new int[] { 10013 , 1, 3 };
			case TutorialStatus.Step35_37BattleEnd:
                return new int[] { 10014 , 1, 3 };
			case TutorialStatus.Step38_40BattleStart:
                return new int[] { 10015 , 1, 3 };
			case TutorialStatus.Step38_40BattleEnd:
                return new int[] { 10016 , 1, 30 };
			case TutorialStatus.FirstMaterialStart:
                return new int[] { 10017 , 1, 1 };
			case TutorialStatus.FirstMaterialEnd:
                return new int[] { 10017 , 1, 1 };
			case TutorialStatus.Step42_44BattleStart:
                return new int[] { 10017 , 1, 13 };
			case TutorialStatus.Step42_44BattleEnd:
                return new int[] { 10018 , 1, 5 };
			case TutorialStatus.Step45_47BattleStart:
                return new int[] { 10019 , 1, 2 };
			case TutorialStatus.Step45_47BattleEnd:
                return new int[] { 10020 , 1, 2 };
			case TutorialStatus.Step48_50BattleStart:
                return new int[] { 10021 , 1, 6 };
			case TutorialStatus.Step48_50BattleEnd:
                return new int[] { 10022 , 1, 12 };
			case TutorialStatus.Step51_52BattleStart:
                return new int[] { 10023 , 1, 11 };
			case TutorialStatus.Step51_52BattleEnd:
                return new int[] { 10024 , 1, 10 };
			case TutorialStatus.Step53_55BattleStart:
                return new int[] { 10025 , 1, 2 };
			case TutorialStatus.Step53_55BattleEnd:
                return new int[] { 10026 , 1, 4 };
			case TutorialStatus.Step56_58BattleStart:
                return new int[] { 10027 , 1, 28 };
			case TutorialStatus.Step56_58BattleEnd:
                return new int[] { 10028 , 1, 6 };
			case TutorialStatus.Step59_61BattleStart:
                return new int[] { 10029 , 1, 5 };
			case TutorialStatus.Step59_61BattleEnd:
                return new int[] { 10030 , 1, 7 };
			case TutorialStatus.Step62_64BattleStart:
                return new int[] { 10031 , 1, 4 };
			case TutorialStatus.Step62_64BattleEnd:
                return new int[] { 10032 , 1, 14 };
			// Both share one entry, matching the identical values SetTutorialStatus stores for
			// them.
			case TutorialStatus.PentagramEnd:
				return new int[] { 10032 , 45, 85 };
			case TutorialStatus.LastStepStart:
				return new int[] { 10032 , 45, 85 };
            default:
                Debug.LogError("This status info is not set!" + "Status:" + status);
                return new int[] {1, 1, 1};
        }
    }

    #endregion

    #region ConditionsInTutotial

    /// <summary>
    /// 初回戦闘か
    /// </summary>
    public static bool IsFirstBattle()
    {
		// Each Is* check below is true only while inTutorial is set and step equals the listed
		// value; here step 3 comes from FirstBattleStart.
		return inTutorial && step == 3;
	}

    /// <summary>
    /// 初回戦闘直後か
    /// </summary>
    public static bool IsFirstBattleEnd()
    {
		return inTutorial && step == 4;
	}

    /// <summary>
    /// 2戦目か
    /// </summary>
	public static bool IsSecondBattle()
    {
		return inTutorial && step == 6;
	}

    /// <summary>
    /// 3戦目か
    /// </summary>
	public static bool IsThirdBattle()
    {
		return inTutorial && step == 9;
	}

    /// <summary>
    /// 4戦目か
    /// </summary>
	public static bool IsFourthBattle()
    {
		return inTutorial && step == 12;
	}

    /// <summary>
    /// 5戦目か
    /// </summary>
    public static bool IsFifthBattle()
    {
        // IsFirstPartySelectStart and IsFirstQuest also test step 16, so after FirstPartySelectEnd
        // or FirstQuestFriendSelectStart all three are true together.
        return inTutorial && step == 16;
    }

	/// <summary>
	/// 戦闘後か
	/// </summary>
	public static bool IsSixthBattle()
	{
		// IsSixthMap, IsSecondQuest and IsFirstEnhancementEnd also test step 18. FirstQuestStart,
		// FirstEnhancementEnd and SecondQuestStart all set it.
		return inTutorial && step == 18;
	}
	/// <summary>
	/// 1エリア開放
	/// </summary>
	public static bool IsFirstMap()
    {
		// Step 5 comes from BeforeSecondBattleStart.
		return inTutorial && step == 5;
	}

	/// <summary>
	/// 2エリア開放
	/// </summary>
	public static bool IsSecondMap()
    {
		// Step 7 comes from SecondBattleEnd.
		return inTutorial && step == 7;
	}

	/// <summary>
	/// 3エリア開放
	/// </summary>
	public static bool IsThirdMap()
    {
		// Step 8 comes from BeforeThirdBattleStart.
		return inTutorial && step == 8;
	}

    /// <summary>
    /// ユニット詳細案内
    /// </summary>
    /// <returns></returns>
    public static bool IsFirstUnitDetail()
    {
        // A missing key reads as 0. While the flag is below 1, the guide is offered outside the
        // tutorial or once step passes 22; for example, with flag 0 and inTutorial set, step 24
        // gives true and step 20 gives false. Once the flag is 1, only step 100 returns true, and
        // that branch does not check inTutorial.
        if (PlayerPrefs.GetInt(TUTORIAL_UNIT_DETAIL_STATUS) < 1)
        {
            if (inTutorial && step > TutorialManager.tutorialLastStepBeforeUnitStoryPossible) return true;
            if (!inTutorial) return true;
        }
        else if (step == 100)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 強化説明案内
    /// </summary>
    /// <returns></returns>
    public static bool IsFirstEnhancementHelp()
    {
        // True until FirstEnhancementHelpEnd stores 1, regardless of step or inTutorial.
        if (PlayerPrefs.GetInt(TUTORIAL_ENHANCEMENT_HELP_STATUS) < 1)
        {
              return true;
        }

        return false;
    }

    /// <summary>
    /// 進化説明案内
    /// </summary>
    /// <returns></returns>
    public static bool IsFirstEvolutionHelp()
    {
        // Same rule, using the flag that FirstEvolutionHelpEnd stores.
        if (PlayerPrefs.GetInt(TUTORIAL_EVOLUTION_HELP_STATUS) < 1)
        {
            return true;
        }

        return false;
    }

	/// <summary>
	/// 4エリア開放
	/// </summary>
	public static bool IsFourthMap()
    {
		// Step 10 comes from ThirdBattleEnd.
		return inTutorial && step == 10;
	}

	/// <summary>
	/// 5エリア開放
	/// </summary>
	public static bool IsFifthMap()
    {
		// Step 13 comes from FourthBattleEnd.
		return inTutorial && step == 13;
	}

	/// <summary>
	/// 6エリア開放
	/// </summary>
	public static bool IsSixthMap()
    {
		return inTutorial && step == 18;
	}

	/// <summary>
	/// 7エリア開放
	/// </summary>
	public static bool IsSeventhMap()
    {
		return inTutorial && step == 20;
	}

	/// <summary>
	/// クエスト開始以前か
	/// </summary>
	public static bool IsFirstNormalSummon()
    {
		// Both normal summon statuses set step 14.
		return inTutorial && step == 14;
	}

	/// <summary>
	/// 探索パーティ開始時か
	/// </summary>
	public static bool IsFirstPartySelect()
    {
		return inTutorial && step == 15;
	}

    public static bool IsFirstPartySelectStart()
    {
        return inTutorial && step == 16;
    }

    public static bool IsFirstQuest()
    {
        return inTutorial && step == 16;
    }

    public static bool IsSecondQuest()
    {
        return inTutorial && step == 18;
    }

	/// <summary>
	/// 強化直前か
	/// </summary>
	public static bool IsFirstEnhancement()
    {
		return inTutorial && step == 17;
	}

	/// <summary>
	/// 強化終了直後か
	/// </summary>
    public static bool IsFirstEnhancementEnd()
    {
        return inTutorial && step == 18;
    }

    /// <summary>
    /// Step 41 is set only inside the FirstMaterialStart callback, after enableMateria completes.
    /// </summary>
    public static bool IsFirstMaterial()
    {
        return inTutorial && step == 41;
    }

    public static bool IsStep22_23BattleStart()
    {
        // Unlike the other Step* checks, this accepts two steps, 22 or 23.
        return inTutorial && (step == 22 || step == 23);
    }

    public static bool IsStep24_26BattleStart()
    {
        return inTutorial && step == 24;
    }

    public static bool IsStep27_29BattleStart()
    {
        return inTutorial && step == 27;
    }

	public static bool IsStep30_32BattleStart()
    {
		return inTutorial && step == 30;
	}

	public static bool IsStep33_34BattleStart()
    {
		return inTutorial && step == 33;
	}

	public static bool IsStep35_37BattleStart()
    {
		return inTutorial && step == 35;
	}

	public static bool IsStep38_40BattleStart()
    {
		return inTutorial && step == 38;
	}

	public static bool IsStep42_44BattleStart()
    {
		return inTutorial && step == 42;
	}

	public static bool IsStep45_47BattleStart()
    {
		return inTutorial && step == 45;
	}

	public static bool IsStep48_50BattleStart()
    {
		return inTutorial && step == 48;
	}

	public static bool IsStep51_52BattleStart()
    {
		return inTutorial && step == 51;
	}

	public static bool IsStep53_55BattleStart()
    {
		return inTutorial && step == 53;
	}

	public static bool IsStep56_58BattleStart()
    {
		return inTutorial && step == 56;
	}

	public static bool IsStep59_61BattleStart()
    {
		return inTutorial && step == 59;
	}

	public static bool IsStep62_64BattleStart()
    {
		return inTutorial && step == 62;
	}

	/// <summary>
	/// 進化開始時か
	/// </summary>
	public static bool IsFirstEvolution()
    {
		return inTutorial && step == 21;
	}

	/// <summary>
	/// 進化終了後か
	/// </summary>
	public static bool IsFirstEvolutionEnd()
    {
		return inTutorial && step == 22;
	}

	/// <summary>
	/// イベント突入1回目前か
	/// </summary>
	public static bool IsReleaseFirstMap()
    {
		return inTutorial && step == 23;
	}

	/// <summary>
	/// イベント戦闘終了直後か
	/// </summary>
	public static bool IsReleaseFirstMapEnd()
    {
		// IsStep24_26BattleStart tests the same step 24, which most evolution and map statuses
		// set.
		return inTutorial && step == 24;
	}
	
	/// <summary>
	/// 連撃チュートリアル
	/// </summary>
	/// <returns></returns>
	public static bool IsFirstPentagram()
    {
		// Step 65 is set by both Step62_64BattleEnd and PentagramStart.
		return inTutorial && step == 65;
	}

	/// <summary>
	/// 連撃後退場か最終パネル
	/// </summary>
	public static bool IsPentagramEndOrLastStepStart()
    {
		// PentagramEnd and LastStepStart both set step 66, so this cannot tell them apart. It is
		// the last step before LastStepEnd ends the tutorial.
		return inTutorial && step == 66;
	}

	/// <summary>
	/// トップページが遅れて表示するようになるstepか
	/// </summary>
    public static bool IsNextStepIsControledByTutorial()
    {
        // True for steps 17 through 23; step 24 and above fall outside.
        return inTutorial && (step >= 17 && step < 24);
    }

	/// <summary>
	/// 戦闘一時停止をOKするか
	/// </summary>
	public static bool CanPauseBattle()
    {
		// Each Can* gate opens outside the tutorial or once step passes its threshold. Here step
		// 13 (FourthBattleEnd) allows pausing, while 12 (FourthBattleStart) does not.
		return !TutorialManager.inTutorial || TutorialManager.step > 12;
	}

	/// <summary>
	/// 召喚への遷移をOKするか
	/// </summary>
	public static bool CanOpenSummon()
    {
		return !TutorialManager.inTutorial || TutorialManager.step > 14;
	}

	/// <summary>
	/// 編成への遷移をOKするか
	/// </summary>
	public static bool CanOpenUnit()
    {
		return !TutorialManager.inTutorial || TutorialManager.step > 15;
	}

	/// <summary>
	/// 強化への遷移をOKするか
	/// </summary>
	public static bool CanOpenEnhancement()
    {
		return !TutorialManager.inTutorial || TutorialManager.step > 17;
	}

	/// <summary>
	/// 素材への遷移をOKするか
	/// </summary>
	public static bool CanOpenMaterial()
    {
		// The threshold is the step FirstMaterialStart sets, so materials open only from step 42
		// (FirstMaterialEnd) on.
		return !TutorialManager.inTutorial || TutorialManager.step > 41;
	}

	/// <summary>
	/// 進化への遷移をOKするか
	/// </summary>
	public static bool CanOpenEvolution()
    {
		// The gates from here through CanOpenEveryPlay share threshold 21, so all of them open at
		// step 22.
		return !TutorialManager.inTutorial || TutorialManager.step > 21;
	}

	/// <summary>
	/// ホームへの遷移をOKするか
	/// </summary>
	public static bool CanOpenHome()
    {
		return !TutorialManager.inTutorial || TutorialManager.step > 21;
	}

	/// <summary>
	/// MAPへの遷移をOKするか
	/// </summary>
	public static bool CanOpenMap()
    {
		return !TutorialManager.inTutorial || TutorialManager.step > 21;
	}

	/// <summary>
	/// 戦闘中止をOKするか
	/// </summary>
	public static bool CanRetireBattle()
    {
		return !TutorialManager.inTutorial || TutorialManager.step > 21;
	}

	/// <summary>
	/// フッターを開くをOKするか
	/// </summary>
	public static bool CanOpenFooterMenu()
    {
		return !TutorialManager.inTutorial || TutorialManager.step > 21;
	}

	/// <summary>
	/// 写真を撮る（プロフ登録）をOKするか
	/// </summary>
	public static bool CanTakeBattlePhoto()
    {
		return !TutorialManager.inTutorial || TutorialManager.step > 21;
	}

	/// <summary>
	/// エブリプレイ送信をOKするか
	/// </summary>
	public static bool CanOpenEveryPlay()
    {
		return !TutorialManager.inTutorial || TutorialManager.step > 21;
	}

	/// <summary>
	/// 連撃への遷移をOKするか
	/// </summary>
	public static bool CanOpenPentagram()
    {
		// Needs step 66 or more; at step 65, which IsFirstPentagram tests, it is still false.
		return !TutorialManager.inTutorial || TutorialManager.step > 65;
	}

    /// <summary>
    /// エリアが選択可能か
    /// </summary>
    /// <returns></returns>
    public static bool CanOpenUnitAndFreeQuest()
    {
        // Threshold 22, one above the shared 21 of the gates above.
        return !TutorialManager.inTutorial || TutorialManager.step > 22;
    }
    /// <summary>
    /// バナーを表示するか
    /// </summary>
    /// <returns></returns>
    public static bool CanShowBanner()
    {
        // Shown from step 23 on, except at step 41; for example steps 38 and 42 show it and 41
        // hides it.
        return !TutorialManager.inTutorial || (TutorialManager.step >= 23 && TutorialManager.step != 41);
    }

    /// <summary>
    /// フッターを表示するか
    /// </summary>
    /// <returns></returns>
    public static bool CanShowFooter()
    {
        // Needs step 25 or more, so the footer stays hidden through every step 24 status and
        // appears from ReleaseFirstMapEndAfterTutorial on.
        return !TutorialManager.inTutorial || (TutorialManager.step > 24);
    }

    #endregion


}
