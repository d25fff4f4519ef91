using System.Collections;
using System.Collections.Generic;
using util;

namespace data
{
	/// <summary>
	/// A clan (club) with its members. clanTypeId 1 is open to everyone, 2 is closed (joined by
	/// invitation); icon is a flag sprite name, FLAG plus the flag id.
	/// </summary>
	public class ClanData
	{
		public static readonly string FLAG = "flag-";

		public static readonly int TYPE_OPEN = 1;

		public string clanId;
		public string name;
		public string icon;
		public string description;
		public int clanTypeId;
		public int requiredRating;
		public int clanLevel;
		public int clanExp;
		public List<string> bannedUsersList = new List<string> ();
		private List<ClanMemberData> membersDataList = new List<ClanMemberData> ();

		public ClanData (IDictionary json)
		{
			clanId = json ["clan_id"].ToString ();
			name = Util.OptString (json, "name", string.Empty);
			icon = Util.OptString (json, "icon", FLAG + "1");
			description = Util.OptString (json, "description", string.Empty);
			clanTypeId = Util.OptInt (json, "type", TYPE_OPEN);
			requiredRating = Util.OptInt (json, "required_rating", 0);
			clanLevel = Util.OptInt (json, "level", 1);
			clanExp = Util.OptInt (json, "exp", 0);
			if (json.Contains ("banned_users")) {
				foreach (object userId in (IList)json ["banned_users"]) {
					bannedUsersList.Add (userId.ToString ());
				}
			}
			if (json.Contains ("members")) {
				foreach (object member in (IList)json ["members"]) {
					membersDataList.Add (new ClanMemberData ((IDictionary)member));
				}
			}
		}

		public List<ClanMemberData> getMembersDataList ()
		{
			return membersDataList;
		}

		/// <summary>
		/// A member already in the list (same user id) is replaced.
		/// </summary>
		public void addNewClanMember (ClanMemberData member)
		{
			membersDataList.RemoveAll (m => m.userId.Equals (member.userId));
			membersDataList.Add (member);
		}

		public string getClanAccessability ()
		{
			return clanTypeId == TYPE_OPEN ? "Open" : "Closed";
		}
	}
}
