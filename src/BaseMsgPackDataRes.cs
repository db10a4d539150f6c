using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of every response body: the header plus the public fields of the derived *Res.
/// </summary>
public class BaseMsgPackDataRes
{
	public MsgPackDataHeader header;

	/// <summary>
	/// Returns the field of this response whose type is M; method is the receiver, named when none matches.
	/// </summary>
	public M convert<M>(MethodInfo method)
	{
		foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (field.FieldType != typeof(M)) {
				continue;
			}
			return (M)field.GetValue(this);
		}
		Debug.LogWarning(GetType().Name + " has no " + typeof(M).Name + " for " + (method == null ? "(none)" : method.Name));
		return default(M);
	}
}
