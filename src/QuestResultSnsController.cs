/*
 * Final SNS step: Show reopens popup and default layer input and hands off to the page's Step_7, a
 * click calls Step7_Restart, and ARENA and QUEST battles skip the step.
 */
using UnityEngine;


/// <summary>
/// SNS panel.
/// </summary>
public class QuestResultSnsController : QuestResultStepController
{
    public override void Show()
    {
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
		resultPageController.Step_7();
	
	}

    public override void OnClick()
    {
        resultPageController.Step7_Restart();
    }

	public override bool IsSkip()
	{
		bool isSkip = false;
		BattleSelectedModel battleSelectedModel = BattleSelectedModel.Get();
		if (battleSelectedModel.battleType == BattleType.ARENA ||
			battleSelectedModel.battleType == BattleType.QUEST)
		{
			isSkip = true;
		}
		return isSkip;
	}
}
