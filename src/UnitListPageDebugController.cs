using UnityEngine;

/// <summary>
/// 管理所有Unit列表页面调试相关操作.
/// </summary>
public class UnitListPageDebugController : MonoBehaviour {
}
