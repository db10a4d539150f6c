/// <summary>
/// ゴブリンチュートリアルの戦闘
/// </summary>
public class BattleGoblinTutorial : BattleTutorial
{
}
