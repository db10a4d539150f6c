using UnityEngine;

/// <summary>
/// エリアマップボタンマネージャ
/// </summary>
public class AreaMapBtnId : MonoBehaviour
{
	public AreaMapNode node;
}
