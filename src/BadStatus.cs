/// <summary>
/// None is 0, so a zero or default value means the unit has no ailment.
/// </summary>
public enum BadStatus
{
	None,
	Poison,
	Paralysis,
	Curse,
	Petrifaction,
	Blindness,
	Silence,
	Chaos,
	Ilusion,
	Interference,
	Fear,
	Sleep,
	Bewitch,
	Freeze,
	// Other spellings the callers use for the ailments above.
	Blind = Blindness,
	Paralytic = Paralysis,
	Swoon = Paralysis,
	Seal = Silence,
	Change = Petrifaction,
	BarrierDisable = Curse
}
