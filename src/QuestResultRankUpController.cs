/*
 * Shows a before-and-after table of the player's rank values in a quest result step. Each new
 * value is coloured with upValueColor when it rose and white otherwise. All values come from the
 * BattleEffectModel in the DataBase. IsSkip hides the step when the level did not rise or a quick
 * skip was requested. Input on the NGUI camera opens one second after Start through EnableClick,
 * and a click blocks it again and calls GoNext.
 */
using UnityEngine;

public class QuestResultRankUpController : QuestResultStepController {

	public UILabel rankLabel;
	public UILabel rankNewLabel;
	
	public UILabel staminaMaxLabel;
	public UILabel staminaMaxNewLabel;
	
	public UILabel partyCostLabel;
	public UILabel partyCostNewLabel;
	
	public UILabel friendMaxLabel;
	public UILabel friendMaxNewLabel;
	
	public UILabel apLabel;
	public UILabel apNewLabel;
	
	public UILabel staminaLabel;
	public UILabel staminaNewLabel;
	
	public Color upValueColor;

    public GameObject QuickSkip;

    private void Awake()
    {
        if(QuickSkip != null) RegistUIButton(QuickSkip, "OnQuickSkipClicked", UIButtonMessage.Trigger.OnClick, 0.5f);
    }

    /// <summary>
    /// Stops sound, turns on quick skip for the result page and leaves the step.
    /// </summary>
    public void OnQuickSkipClicked()
    {
        Singleton<SoundManager>.Instance.StopSE();
        resultPageController.SendMessage("SetQuickSkipState", true, SendMessageOptions.DontRequireReceiver);
        GoNext.Invoke();
    }

	void Start()
	{
		BattleEffectModel effectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
		
		PlayerEffectModel before = effectModel.playerBefore;
		PlayerEffectModel after = effectModel.playerAfter;
		
		rankLabel.text = "" + before.level;
		rankNewLabel.text = "" + after.level;
		rankNewLabel.color = (before.level < after.level) ? upValueColor : Color.white; 
		
		staminaMaxLabel.text = "" + before.staminaMax;
		staminaMaxNewLabel.text = "" + after.staminaMax;
		staminaMaxNewLabel.color = (before.staminaMax < after.staminaMax) ? upValueColor : Color.white; 
		
		partyCostLabel.text = "" + before.deckCost;
		partyCostNewLabel.text = "" + after.deckCost;
		partyCostNewLabel.color = (before.deckCost < after.deckCost) ? upValueColor : Color.white; 
		
		friendMaxLabel.text = "" + before.maxFriend;
		friendMaxNewLabel.text = "" + after.maxFriend;
		friendMaxNewLabel.color = (before.maxFriend < after.maxFriend) ? upValueColor : Color.white; 
		
		apLabel.text = "" + before.ap;
		apNewLabel.text = "" + after.ap;
		apNewLabel.color = (before.ap < after.ap) ? upValueColor : Color.white; 
		
		// The new stamina column shows the after maximum, and its colour compares the two
		// maximums.
		staminaLabel.text = "" + before.stamina;
		staminaNewLabel.text = "" + after.staminaMax;
		staminaNewLabel.color = (before.staminaMax < after.staminaMax) ? upValueColor : Color.white; 

        // EnableClick is called by name one second later.
        Invoke("EnableClick", 1f);
	}
	
	public override bool IsSkip ()
    {
        if (resultPageController.GetQuickSkipState()) return true;

		BattleEffectModel effectModel = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
		
		PlayerEffectModel before = effectModel.playerBefore;
		PlayerEffectModel after = effectModel.playerAfter;
		
		// An equal or lower level means no rank-up, so 10 to 10 skips the step and 10 to 11 shows
		// it.
		return (after.level <= before.level);
	}
	
	public override void OnClick()
	{
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
		GoNext.Invoke();
	}

    public void EnableClick()
    {
        resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP |
                                                                                     1 << Config.LAYER_DEFAULT;
    }
}
