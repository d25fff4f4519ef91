/*
 * Compile-time string constants for five achievement IDs and a package name, usable without any
 * instance.
 */
namespace constants
{
	public static class gpg
	{
		/// <summary>
		/// Being const, these strings are copied into calling code when it compiles, so changing
		/// one needs those callers rebuilt.
		/// </summary>
		public const string achievement_achievement1 = "YOUR_ACHIEVEMENT_ID_1";
		public const string achievement_achievement2 = "YOUR_ACHIEVEMENT_ID_2";
		public const string achievement_achievement3 = "YOUR_ACHIEVEMENT_ID_3";
		public const string achievement_achievement4 = "YOUR_ACHIEVEMENT_ID_4";
		public const string achievement_achievement5 = "YOUR_ACHIEVEMENT_ID_5";
		public const string package_name 			 = "com.velvevia.fishadventureseasons";
	}
}
