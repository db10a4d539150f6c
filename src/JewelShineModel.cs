using UnityEngine;

/// <summary>
/// Weights of the summon jewel effects for one rarity.
/// </summary>
public class JewelShineModel : ScriptableObject
{
	public int lightning;
	public int lightningNone;
	public int lightningNoneWhite;
	public int lightningRed;
	public int lightningWhite;
	public int red;
	public int redLightning;
	public int redLightningNone;
	public int white;
	public int whiteLightning;
	public int whiteLightningNone;
}
