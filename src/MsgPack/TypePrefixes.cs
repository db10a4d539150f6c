/*
 * Lead bytes of the MessagePack format. Members with no explicit value follow the one before, so
 * True is 195, Int64 is 211 and Map32 is 223.
 */
using System;

namespace MsgPack
{
	public enum TypePrefixes : byte
	{
		PositiveFixNum,
		NegativeFixNum = 224,
		Nil = 192,
		False = 194,
		True,
		Float = 202,
		Double,
		UInt8,
		UInt16,
		UInt32,
		UInt64,
		Int8,
		Int16,
		Int32,
		Int64,
		Raw16 = 218,
		Raw32,
		Array16,
		Array32,
		Map16,
		Map32,
		FixRaw = 160,
		FixArray = 144,
		FixMap = 128
	}
}
