using UnityEngine;

/// <summary>
/// 閉じたイベント通知に使います
/// </summary>
public delegate void WasClosed();
