/*
 * Callback signatures for login completion and for consume, product-list and purchase outcomes,
 * each split into success and error.
 */
using UnityEngine;

public delegate void LoginOnFinish();

public delegate void ConsumeOnSuccess(string msg);
public delegate void ConsumeOnError(string msg);

public delegate void ProductListOnSuccess(string msg);
public delegate void ProductListOnError(string msg);

public delegate void PurchaseOnSuccess(string msg);
public delegate void PurchaseOnError(string msg);
