/*
 * Contract for types that return their data as a string-keyed dictionary of values.
 */
using System.Collections.Generic;

public interface IGameDataInspectorAvailable
{
	Dictionary<string, object> GetGameData();
}
