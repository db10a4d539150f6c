/*
 * A UnitAction whose four callbacks do nothing, shared through one static instance.
 */
using UnityEngine;

public class EmptyUnitAction : UnitAction
{
	public static EmptyUnitAction instance = new EmptyUnitAction();
	
	public void OnStart(AnimatorStateInfo prev)
	{
	}
	
	public void OnFrame()
	{
	}
	
	public void OnPhysicsFrame()
	{
	}
	
	public void OnFinish(AnimatorStateInfo next)
	{
	}
}
