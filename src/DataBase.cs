using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// このクラスはシングルトンです。Singleton<DataBase>.Instanceを使ってください。
/// Models are kept one per type (arrays are types of their own, e.g. PartyModel[]).
/// </summary>
public class DataBase : Singleton<DataBase>
{
	private Dictionary<Type, object> models = new Dictionary<Type, object>();

	public T GetModel<T>() where T : class
	{
		object model;
		models.TryGetValue(typeof(T), out model);
		return model as T;
	}

	public void SetModel<T>(T model)
	{
		SetModel(typeof(T), model);
	}

	public void SetModel(Type type, object model)
	{
		models[type] = model;
		Debug.Log("DataBase: stored " + type.Name);
	}

	public void DeleteModel<T>()
	{
		models.Remove(typeof(T));
	}

	/// <summary>
	/// First element of the stored T[] that matches, or null.
	/// </summary>
	public T FindModel<T>(Func<T, bool> match) where T : class
	{
		T[] list = GetModel<T[]>();
		if (list == null) {
			return null;
		}
		foreach (T model in list) {
			if (match(model)) {
				return model;
			}
		}
		return null;
	}
}
