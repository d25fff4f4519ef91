/*
 * Holds one chat or clan event message, built either from a JSON dictionary or from separate
 * values. Text fields that may be URL encoded are decoded, and the raw text is kept when decoding
 * throws. The TYPE constants list the message type strings.
 */
using System;
using System.Collections;
using util;

namespace data
{
	public class ChatItemData
	{
		/// <summary>
		/// Fields start as empty strings, so a field a constructor does not set is never null;
		/// extraObject is the exception and starts as null.
		/// </summary>
		public string timestamp = string.Empty;
		public string userName = string.Empty;
		public string message = string.Empty;
		public string userId = string.Empty;
		public string messageType = string.Empty;
		public string targetName = string.Empty;
		public string targetUserId = string.Empty;
		public string role = string.Empty;
		public string messageId = string.Empty;
		public string askerName = string.Empty;
		
		public int starCount;
		public int wonPercent;
		public int curClanCapacity;
		public int maxClanCapacity;
		public IDictionary extraObject=null;

		public static readonly string TYPE_MESSAGE = "message";
		public static readonly string TYPE_STICKER = "sticker";
		public static readonly string TYPE_PROMOTE = "promote";
		public static readonly string TYPE_DEMOTE = "demote";
		public static readonly string TYPE_KICK = "kick";
		public static readonly string TYPE_JOIN = "join";
		public static readonly string TYPE_LEAVE = "leave";
		public static readonly string TYPE_BAN = "ban";
		public static readonly string TYPE_DONATE_MONEY = "donate_money";
		public static readonly string TYPE_ASK_FOR_REVENGE = "ask_for_revenge";
		public static readonly string TYPE_ACCEPT_REVENGE = "accept_revenge";
		public static readonly string TYPE_CLAN_REVENGE_RESULT = "clan_revenge_result";
		public static readonly string TYPE_ASK_TROOPS = "ask_troops";
		public static readonly string TYPE_SHARE_FIGHT_RESULT = "share_fight_log";
		public static readonly string TYPE_ADD_CLUB_EXP = "add_club_exp";
		
		public ChatItemData(IDictionary curJsonObj)
		{
			// timestamp is kept as text, with "0" passed as its default.
			timestamp = Util.OptString(curJsonObj, "timestamp", "0");
			try {
				// If URLDecode throws, the raw sender name is kept, so malformed encoding does not
				// fail the whole message. The same fallback applies to message and targetName.
				userName = Util.URLDecode(Util.OptString(curJsonObj, "sender_name", string.Empty));
			}
			catch (Exception) {
				userName = Util.OptString(curJsonObj, "sender_name", string.Empty);
			}

			try {
				message = Util.URLDecode(Util.OptString(curJsonObj, "message", string.Empty));
			}
			catch (Exception) {
				message = Util.OptString(curJsonObj, "message", string.Empty);
			}

			userId = Util.OptString(curJsonObj, "sender_user_id", string.Empty);
			messageType = Util.OptString(curJsonObj, "type", string.Empty);
			try {
				targetName = Util.URLDecode(Util.OptString(curJsonObj, "target_name", string.Empty));
			}
			catch (Exception) {
				targetName = Util.OptString(curJsonObj, "target_name", string.Empty);
			}

			targetUserId = Util.OptString(curJsonObj, "target_user_id", string.Empty);
			role = Util.OptString(curJsonObj, "role", string.Empty);
			messageId = Util.OptString(curJsonObj, "message_id", string.Empty);

			// extraObject is set only when the key exists with a non-null value, and that value
			// must then be a dictionary. Otherwise it stays null.
			if (curJsonObj.Contains("extra_object") && curJsonObj["extra_object"] != null) {

				extraObject = (IDictionary)curJsonObj ["extra_object"] ;

			} 
		}
		
		/// <summary>
		/// Builds a message from separate values. targetName, targetUserId, messageId and askerName
		/// stay empty, and the numeric counts stay 0.
		/// </summary>
		public ChatItemData(string timeString, string userName, string message, string userId, string messageType, string role)
		{
			timestamp = timeString;
			try {
				this.userName = Util.URLDecode(userName);
			}
			catch (Exception) {
				this.userName = userName;
			}

			try {
				this.message = Util.URLDecode(message);
			}
			catch (Exception) {
				this.message = message;
			}

			this.userId = userId;
			this.messageType = messageType;
			this.role = role;
		}
	}
}
