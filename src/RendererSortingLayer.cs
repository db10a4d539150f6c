/*
 * Copies the inspector sorting layer name and order onto the attached renderer, at Start and on
 * every inspector change; ExecuteInEditMode makes this also happen in the editor.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
[ExecuteInEditMode]
public class RendererSortingLayer : MonoBehaviour {

	public int SortingOrder;
	// 表示するレイヤー名
	public string SortingLayerName = "Default";


	private void Start()
	{
		SetSortingLayer();
	}

	private void OnValidate()
	{
		SetSortingLayer();
	}

	/// <summary>
	/// sorting layer / order 設定
	/// </summary>
	private void SetSortingLayer()
	{
		renderer.sortingLayerName = SortingLayerName;
		renderer.sortingOrder = SortingOrder;
	}
	
}
