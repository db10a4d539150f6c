/*
 * UI controller with no members of its own beyond UIControllerBase.
 */
using UnityEngine;

public class BattleDebugController : UIControllerBase
{
}
