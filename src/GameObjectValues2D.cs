using UnityEngine;

/// <summary>
/// 2D表示用にユニットのプレハブへ付ける値の置き場(一覧表示時は UIControllerUtility が外す)
/// </summary>
public class GameObjectValues2D : MonoBehaviour
{
}
