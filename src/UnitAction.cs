/*
 * Action lifecycle hooks: start, per-frame, physics-frame and finish, given adjacent animator
 * states.
 */
using UnityEngine;

public interface UnitAction {
	void OnStart( AnimatorStateInfo prev );

	void OnFrame();

	void OnPhysicsFrame();

	void OnFinish( AnimatorStateInfo next );
}
