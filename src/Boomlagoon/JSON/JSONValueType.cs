/*
 * Names the kinds of value a JSON document can hold, from String (0) to Null (5).
 */
using System;

namespace Boomlagoon.JSON
{
	public enum JSONValueType
	{
		String,
		Number,
		Object,
		Array,
		Boolean,
		Null
	}
}
