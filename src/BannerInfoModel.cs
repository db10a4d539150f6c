/*
 * Plain data record for one banner: image URL, link, text, start and end times kept as strings,
 * priority, type, shadow and quest location ids.
 */
using UnityEngine;

/// <summary>
/// バナーイメージ＋リンクアドレスのセット
/// </summary>
public class BannerInfoModel : ScriptableObject
{
	public int bannerId;

    /// <summary>
    /// image URL
    /// </summary>
    public string img;

	public string link;

	public string text;
	
	public string startTime;
	
	public string endTime;
	
	public int priority;
	
	public int type;
	
	public int shadow;
	public int questId;
	public int areaId;
	public int fieldId;
	public int worldId;
}
