/*
 * Wraps an array of ProductListModel entries as a ScriptableObject.
 */
using UnityEngine;

public class ProductListDataModel : ScriptableObject
{
	public ProductListModel[] productList;
}
