/// <summary>
/// Render layers, the crash report app id and the downloaded texture lists.
/// </summary>
public static class Config
{
	public const int LAYER_DEFAULT = 0;
	public const int LAYER_2DGUI = 8;
	public const int LAYER_2DPOPUP = 9;
	public const int LAYER_2DCOMMON = 10;
	public const int LAYER_FOOTERMENU = 11;
	public const int LAYER_FRONT2D = 13;
	public const int LAYER_FRONT3D = 14;
	public const int LAYER_FRONTEFFECT = 15;
	public const int LAYER_UNIT = 16;
	public const int LAYER_TUTORIAL = 17;
	public const int LAYER_NONE = 31;		// no camera draws or receives it

	public static readonly string appID = "YOUR_HOCKEYAPP_APP_ID";

	// Atlases not shipped in the app ("Assets/Textures/category/file"); the background download fetches them.
	public static readonly string[] UNLOAD_TEXTURE_LIST = new string[] {
		"Assets/Textures/atlas/login_page_parts.png",
		"Assets/Textures/atlas/common_parts.png",
		"Assets/Textures/atlas/download_Page.png",
		"Assets/Textures/atlas/home_page_parts.png",
		"Assets/Textures/atlas/footer_menu_parts.png",
		"Assets/Textures/atlas/popup_page_parts.png",
		"Assets/Textures/atlas/menu_parts.png",
		"Assets/Textures/atlas/shop_page.png",
		"Assets/Textures/atlas/quest_result_page.png",
		"Assets/Textures/atlas/battle_page.png",
	};

	// Fetched by the login pretask itself.
	public static readonly string[] BG_DOWNLOAD_TEXTURE_EXCEPT_LIST = new string[] {
		"Assets/Textures/atlas/login_page_parts.png",
		"Assets/Textures/atlas/common_parts.png",
		"Assets/Textures/atlas/download_Page.png",
	};
}
