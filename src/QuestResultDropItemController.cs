/*
 * Shows the treasure-chest drop step. It builds one row per obtained item, and after waitSec
 * seconds swaps the closed chest for the open one and plays its animation. The first tap while
 * _isPlayingAnimation is set jumps the panel tween to its end, and a later tap blocks input and
 * advances. Quick skip sets the result page's skip state, which makes IsSkip return true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestResultDropItemController : QuestResultStepController
{
	public UITweener panelTween;
	public UILabel itemCountLabel;
	
	public UIGrid dropItemGrid;
	public GameObject dropItemBase;

	public GameObject opendTreasureBox;
	public GameObject closedTreasureBox;

	public Animation treasureBoxAnim;
	public GameObject QuickSkip;

	public UIGradientLabel title;

	public float waitSec = 1;

	bool _isPlayingAnimation = false;

	void Awake()
	{
		if( QuickSkip != null )
			RegistUIButton( QuickSkip, "OnQuickSkipClicked", UIButtonMessage.Trigger.OnClick );
	}

	public void OnQuickSkipClicked() {
		Singleton<SoundManager>.Instance.StopSE();
		// With DontRequireReceiver, SendMessage raises no error if nothing on the page handles
		// SetQuickSkipState.
		resultPageController.SendMessage("SetQuickSkipState", true, SendMessageOptions.DontRequireReceiver );
		GoNext();
	}

	// Use this for initialization
	void Start () {
		BattleSelectedModel battle = Singleton<DataBase>.Instance.GetModel<BattleSelectedModel>();
		if (battle.battleType == BattleType.VS || battle.battleType == BattleType.JOIN)
			title.text = "到達距離報酬";

		BattleEffectModel model = Singleton<DataBase>.Instance.GetModel<BattleEffectModel>();
		
		itemCountLabel.text = string.Format("{0} × {1}", "宝箱", model.obtainedItems.Length );
		
		// open treasure chest
		closedTreasureBox.SetActive(true);
		// The chest animation is started by name, and only when there is at least one item.
		if( model.obtainedItems.Length > 0 )
			StartCoroutine("latePlayTreasureAnimation");
		
		// instantiate child items
		GameObjectUtility.ClearChildren(dropItemGrid.gameObject);
		
		foreach( RewardItemEffectModel i in model.obtainedItems )
		{
			GameObject obj = GameObjectUtility.AddChild( dropItemGrid.gameObject, dropItemBase );
			RegistUIButton( obj, "OnClick", UIButtonMessage.Trigger.OnClick );
			obj.GetComponent<DropItemBaseController>().Init( i );
		}
		
		dropItemGrid.Reposition();



		// Set even when there are no items, so the first tap always forces the finish instead of
		// advancing.
		_isPlayingAnimation = true;
	}

	IEnumerator latePlayTreasureAnimation() {
		// Turned off so the open animation starts only after the wait.
		treasureBoxAnim.playAutomatically = false;
		yield return new WaitForSeconds(waitSec);
		closedTreasureBox.SetActive(false);
		opendTreasureBox.SetActive(true);
		treasureBoxAnim.Play();
	}

	public override void OnClick()
	{

		if (_isPlayingAnimation)
		{
			ForceFinishAnimation();
		}
		else
		{
			resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_NONE;
			GoNext();
		}


	}

	public override bool IsSkip()
	{
		// true if selected "quick skip" previously
		if (resultPageController.GetQuickSkipState())
			return true;

		return false;
	}
	

	public void OnFinishOpenAnimation() {
		_isPlayingAnimation = false;
		// Shift binds tighter than |, so both the popup and default layers receive touches again.
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask =  1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;

	}

	void ForceFinishAnimation()
	{
		panelTween.enabled = false;
		// Sampling at 1.0 with isFinished true puts the panel tween straight into its end state.
		panelTween.Sample(1.0f, true);
		_isPlayingAnimation = false;
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask =  1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
		
	}
}
