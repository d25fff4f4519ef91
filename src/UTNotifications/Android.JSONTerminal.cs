/*
 * Binary tags for JSON node kinds, with explicit values one through seven.
 */
using System;
namespace UTNotifications
{
	public enum JSONBinaryTag
	{
		Array			= 1,
		Class			= 2,
		Value			= 3,
		IntValue		= 4,
		DoubleValue		= 5,
		BoolValue		= 6,
		FloatValue		= 7,
	}
}
