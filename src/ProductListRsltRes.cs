/*
 * Response carrying one ProductListDataModel in productListRslt.
 */
using UniLinq;
using UnityEngine;


public  class ProductListRsltRes : BaseMsgPackDataRes
{
	public ProductListDataModel productListRslt;
}
