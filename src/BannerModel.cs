/// <summary>
/// Banner kinds (BannerInfoModel.type) that code names.
/// </summary>
public static class BannerModel
{
	public enum KIND_TYPE
	{
		// The present box page's banner, which leads to the serial code search.
		SERIALSEARCH = 7
	}
}
