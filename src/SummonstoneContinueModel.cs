/*
 * Declares no fields, so an instance carries only what ScriptableObject itself holds.
 */
using UnityEngine;

public class SummonstoneContinueModel : ScriptableObject
{

}
