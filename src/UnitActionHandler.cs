/*
 * Turns delegates into a UnitAction. Each interface call forwards to the matching handler field,
 * and handler fields that a constructor leaves unset keep DoNothing. The three constructors cover
 * a frame-only action, a start, frame and finish action, and the full set with a physics frame.
 */
using System;

using UnityEngine;

public class UnitActionHandler : UnitAction
{
	public Action OnFrameHander = DoNothing;
	public Action										OnPhysicsFrameHander = DoNothing;
	public Action<AnimatorStateInfo>	OnStartHandler = DoNothing;
	public Action<AnimatorStateInfo>	OnFinishHandler = DoNothing;

	public UnitActionHandler(Action OnFrame)
	{
		OnFrameHander = OnFrame;
	}

	public UnitActionHandler(Action<AnimatorStateInfo> OnStart, Action OnFrame, Action<AnimatorStateInfo> OnFinish)
	{
		OnStartHandler = OnStart;
		OnFrameHander = OnFrame;
		OnFinishHandler = OnFinish;
	}
	
	public UnitActionHandler(Action<AnimatorStateInfo> OnStart, Action OnFrame, Action OnPhysicsFrame, Action<AnimatorStateInfo> OnFinish)
	{
		OnStartHandler = OnStart;
		OnFrameHander = OnFrame;
		OnPhysicsFrameHander = OnPhysicsFrame;
		OnFinishHandler = OnFinish;
	}

	public void OnStart(AnimatorStateInfo prev)
	{
		OnStartHandler(prev);
	}
	
	public void OnFrame()
	{
		OnFrameHander();
	}
	
	public void OnPhysicsFrame()
	{
		OnPhysicsFrameHander();
	}
	
	public void OnFinish(AnimatorStateInfo next)
	{
		OnFinishHandler(next);
	}

	/// <summary>
	/// The two overloads let one name fill both the plain and the AnimatorStateInfo handler slots.
	/// </summary>
	public static void DoNothing() {}
	public static void DoNothing(AnimatorStateInfo info) {}
}
