/*
 * Static fields shared across the whole program: pack id, pack path and embed flag.
 */
using UnityEngine;

namespace data
{
	public static class ItemResData
	{
		public static string packId;
		public static string packPath;
		public static bool embed;
	}
}
