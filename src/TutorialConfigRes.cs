/*
 * Response carrying one TutorialConfigModel in tutorialConfig.
 */
using UniLinq;
using UnityEngine;

public  class TutorialConfigRes : BaseMsgPackDataRes
{
	public TutorialConfigModel tutorialConfig;
}
