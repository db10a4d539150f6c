/*
 * Runs a tutorial conversation as a sequence of dialogue ranges and moves to the next range each
 * time the skip button is clicked. Progress is held in TutorialManager.serif_id and
 * TutorialManager.order. Each click adds one to the order and looks up where the range ending
 * there stops. It then reloads "conversation_page" with a pretask carrying the id and the range.
 * The static nextStageChangeID flag is set when the last range of an id is chosen, so the next
 * click moves on to the following id and restarts at step 1.
 */
using UnityEngine;
public class ConversationBlankPageController : UIControllerBase
{
	public GameObject SkipButton;
	private static int currentOrder = 0;
	private static int nextOrder;
	private SerifDetailModel detailModel = null;

	/// <summary>
	/// Set by ConversationNextStepTo when it returns an id's final range, and cleared by the next
	/// OnSkipButtonClicked after it advances the id.
	/// </summary>
	private static bool nextStageChangeID = false;

	// Use this for initialization
	void Awake(){
		Debug.Log("ConversationBlankPageController Awake");
		if(SkipButton != null) {
			RegistUIButton(SkipButton, "OnSkipButtonClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
			}
	}
	void Start () {
	
	}
    /// <summary>
    /// Chains 1 → 10001 → … → 10014 and then wraps back to 1; an unknown id logs a warning and
    /// returns 0.
    /// </summary>
    private static int ConversationNextID(int lastId){
		switch(lastId){

			case 1:
				return 10001;
			case 10001:
				return 10002;
			case 10002:
				return 10003;
			case 10003:
				return 10004;
			case 10004:
				return 10005;
			case 10005:
				return 10006;
			case 10006:
				return 10007;
			case 10007:
				return 10008;
			case 10008:
				return 10009;
			case 10009:
				return 10010;
			case 10010:
				return 10011;
			case 10011:
				return 10012;
			case 10012:
				return 10013;
			case 10013:
				return 10014;
			case 10014:
				return 1;
			default:
			Debug.LogWarning("ConversationNextID  lastId unknown " + lastId);
			break;

			}
			return 0;
		}
	/// <summary>
	/// lastId is a copy, so the caller's value is not changed; for example, 17 gives 18.
	/// </summary>
	private static int ConversationNextStepFrom(int lastId){
		return ++lastId;
		}
	/// <summary>
	/// Maps an id and a range start to the range end. The case keys for id 1 are each one past the
	/// previous end, for example 17 → 18 → 25.
	/// </summary>
	private static int ConversationNextStepTo(int id,int from){

		switch(id){
		case 1:
			switch(from){
			case 1:
				return 17;
			case 18:
				return 25;
			case 26:
				return 44;
			case 45:
				return 62;
			case 63:
				return 66;
			case 67:
				return 100;
			case 101:
				return 126;
			case 127:
				return 141;
			case 142:
				return 147;
			case 148:
				return 169;
			case 170:
				return 171;
			case 172:
				return 172;
			case 173:
				return 173;
			case 174:
				return 174;
			case 175:
				return 176;
			case 177:
				return 177;
			case 178:
				return 178;
			case 179:
				return 179;
			case 180:
				return 182;
			case 183:
				return 185;
			case 186:
				return 193;
			case 194:
				return 194;
			case 195:
				return 197;
			case 198:
				// 198 is the last range of id 1, so the next click moves on to id 10001.
				nextStageChangeID = true;
				return 198;
			default:
			Debug.LogWarning("ConversationNextStepTo  from unknown " + from);
			break;
			}
			break;
		case 10001:
			switch(from){
			case 1:
				nextStageChangeID = true;
				return 32;
			}
			break;
	        case 10002:
		        switch(from){
		        case 1:
			        nextStageChangeID = true;
			        return 1;
		        }
		        break;
		case 10003:
			switch(from){
			case 1:
				nextStageChangeID = true;
				return 3;
			}
			break;
		case 10004:
			switch(from){
			case 1:
				return 34;
			case 35:
				nextStageChangeID = true;
				return 36;
			}
			break;
		case 10005:
			switch(from){
			case 1:
				nextStageChangeID = true;
				return 16;
			}
			break;
		case 10006:
			switch(from){
			case 1:
				nextStageChangeID = true;
				return 5;
			}
			break;
		case 10007:
			switch(from){
			case 1:
				nextStageChangeID = true;
				return 6;
			}
			break;
		case 10008:
			switch(from){
			case 1:
				nextStageChangeID = true;
				return 12;
			}
			break;
		case 10009:
			switch(from){
			case 1:
				nextStageChangeID = true;
				return 10;
			}
			break;
		case 10010:
			switch(from){
			case 1:
				nextStageChangeID = true;
				return 11;
			}
			break;
		case 10011:
			switch(from){
			case 1:
				nextStageChangeID = true;
				return 28;
			}
			break;
		case 10012:
			switch(from){
			case 1:
				nextStageChangeID = true;
				return 10;
			}
			break;
		case 10013:
			switch(from){
			case 1:
				nextStageChangeID = true;
				return 4;
			}
			break;
		case 10014:
			switch(from){
			case 1:
				nextStageChangeID = true;
				return 81;
			}
			break;
		}
		// Reached for an unknown id, or for an unmatched from on any id other than 1; those cases
		// return 1 without a warning.
		return 1;
		}
	void OnEnable() {
		}

	void Update(){

		}
    public void OnSkipButtonClicked()
    	{
		// The next range starts one past the stored order.
		int order=ConversationNextStepFrom(TutorialManager.order);
		if(nextStageChangeID){
			TutorialManager.serif_id = ConversationNextID(TutorialManager.serif_id);
			// A new id always starts its first range at step 1.
			order=1;
			nextStageChangeID=false;
		}
		Debug.Log("TutorialManager.order "+TutorialManager.order);
		int to = ConversationNextStepTo(TutorialManager.serif_id,order);
		// Stores the range start, not its end.
		TutorialManager.order=order;
		Debug.Log("TutorialManager.serif_id "+TutorialManager.serif_id + "    from " + order + "    to " + to);
		PageSwitchManager.Instance.SwitchPage("conversation_page", PageSwitchManager.Effect.Loading, PageSwitchManager.LoadType.Normal, new TutorialConversationPagePretask(TutorialManager.serif_id,order,to,false));




    }
}
