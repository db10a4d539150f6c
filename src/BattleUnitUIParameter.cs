/*
 * Serializable pair of face textures for the normal and dead states of a battle unit.
 */
using UnityEngine;

[System.Serializable]
public class BattleUnitUIParameter
{
    public Texture normalFace;
    public Texture deadFace;
}
