using System.Collections;
using util;

namespace data
{
	/// <summary>
	/// One inbox message. "extra" is the JSON string the sender attached; for a clan invitation
	/// it names the clan (see MessageLogManager.SendInviteToCLubMessage).
	/// </summary>
	public class MessageLogData
	{
		public string id;
		public string senderName;
		public string message;
		public Extra extra;

		public MessageLogData (IDictionary json)
		{
			id = json ["id"].ToString ();
			senderName = Util.OptString (json, "sender_name", string.Empty);
			message = Util.OptString (json, "message", string.Empty);
			extra = new Extra ((IDictionary)MiniJSON.Json.Deserialize (json ["extra"].ToString ()));
		}

		public class Extra
		{
			public string clanId;
			public string clanName;
			public string clanIcon;

			public Extra (IDictionary json)
			{
				clanId = Util.OptString (json, "clan_id", UserData.NO_CLAN_ID);
				clanName = Util.OptString (json, "clan_name", string.Empty);
				clanIcon = Util.OptString (json, "icon", string.Empty);
			}
		}
	}
}
