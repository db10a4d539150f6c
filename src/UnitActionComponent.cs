/*
 * A MonoBehaviour form of UnitAction with empty virtual callbacks for subclasses to override.
 */
using UnityEngine;

public class UnitActionComponent : MonoBehaviour, UnitAction
{
	public virtual void OnStart(AnimatorStateInfo prev)
	{
	}

	public virtual void OnFrame()
	{
	}
	
	public virtual void OnPhysicsFrame()
	{
	}
	
	public virtual void OnFinish(AnimatorStateInfo next)
	{
	}
}
