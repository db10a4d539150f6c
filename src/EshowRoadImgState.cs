/// <summary>
/// Hide or show state, with HIDE as 0 and SHOW as 1.
/// </summary>
public enum EshowRoadImgState
{
	HIDE,
	SHOW
}
