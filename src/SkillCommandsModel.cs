using UnityEngine;

/// <summary>
/// スキルコマンドのリスト
/// </summary>
public class SkillCommandsModel : ScriptableObject
{
    /// <summary>
    /// スキルコマンド
    /// </summary>
    public SkillCommandModel skillCommand;
}
