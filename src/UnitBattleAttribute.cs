/// <summary>
/// Each Upper member lies exactly 5 above its base, e.g. Fire 1 and UpperFire 6.
/// </summary>
public enum UnitBattleAttribute
{
	None,
	Fire,
	Water,
	Wind,
	Light,
	Dark,
	UpperFire,
	UpperWater,
	UpperWind,
	UpperLight,
	UpperDark,
	Earth,
	// Other spellings the callers use for the attributes above.
	Darkness = Dark,
	FireEx = UpperFire,
	WaterEx = UpperWater,
	WindEx = UpperWind,
	LightEx = UpperLight,
	DarkEx = UpperDark
}
