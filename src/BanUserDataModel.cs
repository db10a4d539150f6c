using UnityEngine;

/// <summary>
/// BanUserDataModel
/// </summary>
public class BanUserDataModel : ScriptableObject
{
    /// <summary>
    /// 永久凍結
    /// </summary>
    public const int BAN_TYPE_PERMANENT_FREEZE = 0;

    /// <summary>
    /// 一時凍結
    /// </summary>
    public const int BAN_TYPE_TEMPORARY_FREEZE = 1;

    /// <summary>
    /// サポート端末凍結
    /// </summary>
    public const int BAN_TYPE_SURVEY_FREEZE = 2;


    /// <summary>
    /// 垢バンデータID
    /// </summary>
    public int banUserDataId;

    /// <summary>
    /// uid
    /// </summary>
    public int uid;

    /// <summary>
    /// 垢バンの種類
    /// </summary>
    public int banType;

    /// <summary>
    /// 個別凍結工房の際のメッセージ
    /// </summary>
    public string customMessage;

    /// <summary>
    /// 凍結終了予定の解除日のDateTime
    /// </summary>
    public string releaseDate;

    /// <summary>
    /// 機能の利用可否（ログイン等）
    /// </summary>
    public int status;

    /// <summary>
    /// 管理ツール側で利用する備考情報提供不可)
    /// </summary>
    public string comment;

    /// <summary>
    /// 登録日時
    /// </summary>
    public string createDate;

    /// <summary>
    /// 更新日時
    /// </summary>
    public string updateDate;
}
