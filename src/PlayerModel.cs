using UnityEngine;

/// <summary>
/// ユーザー情報
/// </summary>
public class PlayerModel : ScriptableObject
{
    /// <summary>
    /// ユーザーID
    /// </summary>
    public int uid;

    /// <summary>
    /// プレーヤー名
    /// </summary>
    public string name;

    /// <summary>
    /// ユーザーのスタミナ
    /// </summary>
    public int stamina;

    /// <summary>
    /// ユーザーの最大スタミナ
    /// </summary>
    public int staminaMax;

    /// <summary>
    /// ユーザーの経験値
    /// </summary>
    public int exp;

    /// <summary>
    /// ユーザーのレベル
    /// </summary>
    public int level;

    /// <summary>
    /// デッキコスト
    /// </summary>
    public int deckCost;

    /// <summary>
    /// フレンド数
    /// </summary>
    public int friendCount;

    /// <summary>
    /// フレンド最大数
    /// </summary>
    public int maxFriend;

    /// <summary>
    /// 魔力(ゲーム内通貨)
    /// </summary>
    public int ap;

    /// <summary>
    /// プレイヤー全員が共通して持つスキルコマンド
    /// </summary>
    public SkillCommandsModel[] skillCommands;
}
