/*
 * Bridges in-app purchase calls between game code and the native plugin: request methods call
 * NativePlugin.NativeInterfacePlugin, and response methods receive the native results as strings
 * and pass them to callbacks registered through AddAllPurchaseFinishCallBack. A response without a
 * registered callback is only logged. Successful purchases are also reported through FoxPlugin
 * before the purchase callback runs.
 */
using UnityEngine;

public class PurchaseManager : Singleton<PurchaseManager> {
	private ProductListOnSuccess onProductListSuccess;
	private ProductListOnError onProductListError;
	private PurchaseOnSuccess onPurchaseSuccess;
	private PurchaseOnError onPurchaseError;
	private ConsumeOnSuccess onConsumeSuccess;
	private ConsumeOnError onConsumeError;

	/// <summary>
	/// Replaces all six callbacks at once; a null argument clears that callback, so later responses
	/// of that kind are only logged.
	/// </summary>
	public void AddAllPurchaseFinishCallBack(
			ProductListOnSuccess productlistcallbacksuccess, 
			ProductListOnError productlistcallbackerror, 
			PurchaseOnSuccess purchasecallbacksuccess, 
			PurchaseOnError purchasecallbackerror, 
			ConsumeOnSuccess consumecallbacksuccess, 
			ConsumeOnError consumecallbackerror)
	{
		onProductListSuccess = productlistcallbacksuccess;
		onProductListError = productlistcallbackerror;
		onPurchaseSuccess = purchasecallbacksuccess;
		onPurchaseError = purchasecallbackerror;
		onConsumeSuccess = consumecallbacksuccess; 
		onConsumeError = consumecallbackerror;
	}
	
	void Awake()
	{

	}
	
	void Start () 
	{
	
	}

	#region プロダクトリスト要求
	public void requestProductList()
	{
		NativePlugin.NativeInterfacePlugin.getProductList();
	}

	public void responseProductListResultSuccess(string result)
	{
		Debug.Log("responseProductListResultSuccess() result = " + result);
		if(onProductListSuccess != null)
		{
			onProductListSuccess(result);
		}
	}
	
	public void responseProductListResultError(string result)
	{
		Debug.Log("responseProductListResultError() result = " + result);
		if(onProductListError != null)
		{
			onProductListError(result);
		}
	}
	#endregion
	
	
	#region 購入処理

	public void requestPurchase(string productid)
	{
		Debug.Log("requestPurchase() productid = " + productid);
		NativePlugin.NativeInterfacePlugin.requestPurchase(productid);
	}

	/// <summary>
	/// Expects result as productid,point,price,orderid. With exactly four fields, an empty point or
	/// price is filled from ProductListDataModel by product id, or set to "0" when no model exists,
	/// and the rebuilt string goes to the callback. Any other field count skips the report and
	/// passes result unchanged.
	/// </summary>
	public void responsePurchaseResultSuccess(string result)
	{
		Debug.Log("responsePurchaseResultSuccess() result = " + result);
		string productid, point, price, orderid;
		string[] results = result.Split(',');
		if(results.Length == 4)
		{
			productid = results[0];
			point = results[1];
			price = results[2];
			orderid = results[3]; 
			if(point == string.Empty || price == string.Empty)
			{
				Debug.Log("Point or price was empty. May have not been acquired the Product List at native side.");
				ProductListDataModel pdm = Singleton<DataBase>.Instance.GetModel<ProductListDataModel>();
				if(pdm != null)
				{
					// If no product id matches, the empty field stays empty.
					foreach(ProductListModel item in pdm.productList)
					{
						if(point == string.Empty && productid == item.productId)
							point = item.point.ToString();
						if(price == string.Empty && productid == item.productId)
							price = item.price.ToString();
					}
				}
				else
				{
					point = "0";
					price = "0";
				}

				result = string.Format("{0},{1},{2},{3}", productid, point, price, orderid);
				Debug.Log("Modified result = " + result);
			}
			UserDataModel udm = Singleton<DataBase>.Instance.GetModel<UserDataModel>();
			// orderid must parse as an int and a UserDataModel must exist, since both are used
			// here without checks.
			sendFoxLTV(point, price, int.Parse(orderid), udm.uid);
		}

		if(onPurchaseSuccess != null)
		{
			onPurchaseSuccess(result);
		}
	}

	/// <summary>
	/// Sets the _sku and _price parameters before sendLtv, then sends a purchase event whose value
	/// is price parsed as a double, so price must be numeric text. Example: point "100" and price
	/// "120" send value 120.0 with quantity 1.
	/// </summary>
	public void sendFoxLTV(string point, string price, int ltvid, int uid)
	{
		FoxPlugin.addParameter("_sku", point);
		FoxPlugin.addParameter("_price", price);
		
		FoxPlugin.sendLtv(ltvid, uid.ToString());
		FoxPlugin.sendEventPurchase("purchase",null,null,null,point,null,double.Parse(price),1,null);
	}

	public void responsePurchaseResultError(string result)
	{
		Debug.Log("responsePurchaseResultError() result = " + result);
		if(onPurchaseError != null)
		{
			onPurchaseError(result);
		}
	}
	
	#endregion


	#region 消費処理
	public void requestConsumeProduct()
	{
		Debug.Log("requestConsumeProduct()");
		NativePlugin.NativeInterfacePlugin.requestConsumeProduct();
	}
		
	public void responseConsumeProductResultSuccess(string result)
	{
		Debug.Log("responseConsumeProductResultSuccess() result = " + result);
		if(onConsumeSuccess != null)
		{
			onConsumeSuccess(result);
		}
	}
	
	public void responseConsumeProductResultError(string result)
	{
		Debug.Log("responseConsumeProductResultError() result = " + result);
		if(onConsumeError != null)
		{
			onConsumeError(result);
		}
	}
	#endregion

}
