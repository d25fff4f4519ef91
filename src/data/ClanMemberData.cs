using System.Collections;
using util;

namespace data
{
	/// <summary>
	/// One member of a clan. The ROLE_ values are the roles sent to and read from the server;
	/// ROLE_KICK and ROLE_BAN are the message types that remove a member instead of setting a role.
	/// </summary>
	public class ClanMemberData
	{
		public static readonly string ROLE_OWNER = "owner";
		public static readonly string ROLE_CO_OWNER = "co_owner";
		public static readonly string ROLE_MEMBER = "member";
		public static readonly string ROLE_KICK = ChatItemData.TYPE_KICK;
		public static readonly string ROLE_BAN = ChatItemData.TYPE_BAN;

		public string userId;
		public string name;
		public string role;
		public int level;

		public ClanMemberData (IDictionary json)
		{
			userId = json ["user_id"].ToString ();
			name = Util.OptString (json, "name", string.Empty);
			role = Util.OptString (json, "role", ROLE_MEMBER);
			level = Util.OptInt (json, "level", 0);
		}
	}
}
