/*
 * Holds inspector-set data for one tutorial step: its ids, target scene and page, an API object
 * and the kind of step.
 */
using UnityEngine;

public class TutorialStepBase : MonoBehaviour
{
    public int id;
    public int step_id;
    public int sub_step_id;
    public string scene;
    public string page; 
    public MsgPackDataAPI api;

    public StepType type;

    public enum StepType
    {
        Story,
        Dialog,
        Battle,
        Enhance,
        Envolve,
        Summon
	}
}
