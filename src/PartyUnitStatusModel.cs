using UniLinq;
using UnityEngine;

/// <summary>
/// パーティーユニットの状態
/// </summary>
public class PartyUnitStatusModel : ScriptableObject
{
    /// <summary>
    /// ユニットマスターID
    /// </summary>
    public int unitMstId;

    /// <summary>
    /// Identifies the user's unit instance.
    /// </summary>
    public int unitDataId;

    /// <summary>
    /// リーダーユニットフラグ
    /// </summary>
    public bool isLeaderUnit;

    /// <summary>
    /// 助っ人ユニットフラグ
    /// </summary>
    public bool isPartnerUnit;

    /// <summary>
    /// ユニットレベル
    /// </summary>
    public int unitLevel;

    /// <summary>
    /// Whether the unit died in battle.
    /// </summary>
    public bool wasDied;

    /// <summary>
    /// スーパースキルの使用回数
    /// </summary>
    public int superSkillCount;

    /// <summary>
    /// 奥義の使用回数
    /// </summary>
    public int esotericSkillCount;            
}
