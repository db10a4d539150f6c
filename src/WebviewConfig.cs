using UnityEngine;

/// <summary>
/// WEBビューの設定
/// </summary>
public static class WebviewConfig
{

	// ===============================================================================
	// 表示するテキスト	
	// ===============================================================================
	/// <summary>
	/// 注意事項
	/// </summary>
	public static readonly string SHOP_CAUTION = "注意事項";

	/// <summary>
	/// 新着情報
	/// </summary>
	public static readonly string MENU_INFO_TEXT = "新着情報";
	
	/// <summary>
	/// ヘルプ
	/// </summary>
	public static readonly string MENU_HELP_TEXT = "ヘルプ";

	/// <summary>
	/// 攻略情報
	/// </summary>
	public static readonly string MENU_GUIDANCE_TEXT = "攻略情報";
		
	/// <summary>
	/// 利用規約
	/// </summary>
	public static readonly string MENU_AGREEMENT_TEXT = "利用規約";

	/// <summary>
	/// サービス利用規約
	/// </summary>
	public static readonly string MENU_SERVICE_RULE_TEXT = "サービス利用規約";
	
	/// <summary>
	/// 特定商取引法上の表示
	/// </summary>
	public static readonly string MENU_COMMERCIAL_RULE_TEXT = "特定商取引法上の表示";

	/// <summary>
	/// 資金決済法上の表示
	/// </summary>
	public static readonly string MENU_FUND_SETTLEMENT_TEXT = "資金決済法上の表示";

	/// <summary>
	/// プライバシーポリシー
	/// </summary>
	public static readonly string MENU_PRIVACY_POLICY_TEXT = "プライバシーポリシー";

	/// <summary>
	/// 所持召喚石確認
	/// </summary>
	public static readonly string MENU_CONFIRM_STONE_TEXT = "所持召喚石確認";

	//===============================================================================
	// アクセス先URL
	//===============================================================================
	/// <summary>
	/// 新着情報URL
	/// </summary>
	public static readonly string URL_MENU_INFO = APIConfig.WEB_SERVER_URL + "/info/top/";

	/// <summary>
	/// ヘルプURL
	/// </summary>
	public static readonly string URL_MENU_HELP = APIConfig.WEB_SERVER_URL + "/help/";

	/// <summary>
	/// サービス利用規約
	/// </summary>
	public static readonly string URL_MENU_SERVICE_RULE = APIConfig.WEB_SERVER_URL + "/legaldocument/apptermsjp/";

	/// <summary>
	/// 特定商取引法上の表示
	/// </summary>
	public static readonly string URL_MENU_COMMERCIAL_RULE = APIConfig.WEB_SERVER_URL + "/legaldocument/asctjp/";

	/// <summary>
	/// 資金決済法上の表示
	/// </summary>
	public static readonly string URL_MENU_FUND_SETTLEMENT = APIConfig.WEB_SERVER_URL + "/legaldocument/asofjp/";

	/// <summary>
	/// プライバシーポリシーURL
	/// </summary>
	public static readonly string URL_MENU_PRIVACY_POLICY = APIConfig.WEB_SERVER_URL + "/legaldocument/privacyPolicy/";

	/// <summary>
	/// 所持召喚石確認URL
	/// </summary>
	public static readonly string URL_MENU_CONFIRM_STONE = APIConfig.WEB_SERVER_URL + "/legaldocument/confirmStone/";

	// 召喚天井専用	
	/// <summary>
	/// イベント召喚天井URL
	/// </summary>		
	public static readonly string SUMMON_URL_EVENT = APIConfig.WEB_SERVER_URL + "/summon/event/";

	/// <summary>
	/// イベント召喚結果確認URL
	/// </summary>
	public static readonly string SUMMON_URL_EVENT_RESULT = APIConfig.WEB_SERVER_URL + "/summon/eventResult/";

	/// <summary>
	/// 地域限定召喚天井URL
	/// </summary>
	public static readonly string SUMMON_URL_AREA = APIConfig.WEB_SERVER_URL + "/summon/area/";

	/// <summary>
	/// 地域限定召喚結果確認URL
	/// </summary>
	public static readonly string SUMMON_URL_AREA_RESULT = APIConfig.WEB_SERVER_URL + "/summon/areaResult/";	

	/// <summary>
	///  神石召喚天井URL
	/// </summary>
	public static readonly string SUMMON_URL_NORMAL = APIConfig.WEB_SERVER_URL + "/summon/normal/";

	/// <summary>
	/// メダル召喚天井URL
	/// </summary>	
	public static readonly string SUMMON_URL_MEDAL = APIConfig.WEB_SERVER_URL + "/summon/medal/";

	/// <summary>
	/// メンテナンス時に表示するurl
	/// </summary>
	public static readonly string URL_CLOSE = APIConfig.WEB_SERVER_URL + "/maintenance/close/";
}
