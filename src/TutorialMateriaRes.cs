/*
 * Adds no fields to BaseMsgPackDataRes; only base response members exist.
 */
using UnityEngine;

public class TutorialMateriaRes : BaseMsgPackDataRes
{
}
