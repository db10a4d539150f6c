/*
 * Base for result steps: each holds the page controller and a GoNext callback, Show activates the
 * object and enables popup and default layer input, and WaitAndGoNext invokes GoNext after a
 * delay.
 */
using UnityEngine;
using System;
using System.Collections;

public class QuestResultStepController : UIControllerBase
{
    [HideInInspector]
    public QuestResultPageController resultPageController;

    public Action GoNext;

    public virtual void OnClick()
    {
    }

	public virtual bool IsSkip()
	{
		return false;
	}

    public virtual void Show()
    {
        gameObject.SetActive(true);
		resultPageController.NGUICamera.GetComponent<UICamera>().eventReceiverMask = 1 << Config.LAYER_2DPOPUP | 1 << Config.LAYER_DEFAULT;
    }

    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }

    protected IEnumerator WaitAndGoNext(float wait)
    {
        yield return new WaitForSeconds(wait);

        GoNext();
    }
}
