/*
 * Holds one achievement record, built from a server JSON dictionary or from a separator-joined
 * string. ConvertDataToString writes fifteen fields in the exact order the string constructor
 * reads them, so the two round-trip while no field contains the separator. Update refreshes
 * descriptive fields from a newer copy but keeps id, progress counts, cage, image URL and status.
 */
using System.Collections;
using util;
using System.Collections.Generic;
using MiniJSON;
using System;
using System.Text;

namespace data
{
	/**
 * 実績情報
 */
	public class AchievementData
	{
		/// <summary>
		/// Values stored in status; the JSON constructor starts at STATUS_UNDETERMINED.
		/// </summary>
		public static readonly int STATUS_UNDETERMINED = 0;
		public static readonly int STATUS_COMPLETED = 1;
		public static readonly int STATUS_CURRENT = 2;
		public static readonly int STATUS_CLAIMED = 3;

		// 実績ID
		public long id { get; set; }
		// 種類
		public int type { get; set; }
		// 現在の突破回数
		public int currontCount { get; set; }
		// 目標の突破回数
		public int maxCount { get; set; }
		// 説明
		public string description { get; set; }
		// 実績の名前
		public string title { get; set; }
		// 報酬の詳細
		public Reward achievementReward { get; set; }
		// 実績画像のURL
		public string imgUrl { get; set; }
		// ヒント
		public string hint { get; set; }
		// 公開フラグ
		public bool released { get; set; }
		// 表示させるかどうかの判定用
		public int cage { get; set; }
		// 達成報酬請求済みかどうか
		public int status { get; set; }
		// 反映可能なレベル
		public int minLevel { get; set; }
		// 並び順
		public int position { get; set; }
		// 路線記録に表示される文言
		public string statistics { get; set; }
		// サーバーからの転送済みフラグ
		public int synced { get; set; }

		//===================================================================================================
		// コンストラクタ
		//===================================================================================================
		public AchievementData()
		{
		}

		/// <summary>
		/// maxCount and synced are not read here and keep their default of 0.
		/// </summary>
		public AchievementData(IDictionary json)
		{
			id = Util.OptLong(json, "achievement_id");
			title = Util.OptString(json, "title");
			description = Util.OptString(json, "description");
			currontCount = Util.OptInt(json, "currontCount");
			type = Util.OptInt(json, "achievement_type");
			// The reward entry is read directly and reparsed from its string form, so it works
			// when it holds JSON text; a missing entry throws on ToString.
			achievementReward = new Reward(Json.Deserialize(json["reward"].ToString()) as IDictionary);
			imgUrl = Util.OptString(json, "img_url");
			position = Util.OptInt(json, "position");
			minLevel = Util.OptInt(json, "min_level");
			cage = Util.OptInt(json, "cage");
			hint = Util.OptString(json, "hint");
			released = (Util.OptInt(json, "released") == 1);
			statistics = Util.OptString(json, "statistics");
			status = STATUS_UNDETERMINED;
		}

		public AchievementData(string achievementStr, string separator)
		{
			// Needs at least fifteen parts; a missing part throws IndexOutOfRangeException and a
			// non-numeric count throws FormatException.
			var items = achievementStr.Split(new string[] { separator }, StringSplitOptions.None);
			id = long.Parse(items[0]);
			title = items[1];
			description = items[2];
			currontCount = int.Parse(items[3]);
			maxCount = int.Parse(items[4]);
			type = int.Parse(items[5]);
			achievementReward = new Reward(Json.Deserialize(items[6]) as IDictionary);
			imgUrl = items[7];
			position = int.Parse(items[8]);
			minLevel = int.Parse(items[9]);
			cage = int.Parse(items[10]);
			hint = items[11];
			// Only 1 means released; any other number gives false.
			released = (int.Parse(items[12]) == 1) ? true : false;
			statistics = items[13];
			status = int.Parse(items[14]);
		}

		/// <summary>
		/// synced is not written, so it does not survive the round trip; the reward is reserialized
		/// from its original dictionary.
		/// </summary>
		public string ConvertDataToString(string separator)
		{
			var sb = new StringBuilder();
			sb.Append(id).Append(separator)
				.Append(title).Append(separator)
				.Append(description).Append(separator)
				.Append(currontCount).Append(separator)
				.Append(maxCount).Append(separator)
				.Append(type).Append(separator)
				.Append(Json.Serialize(achievementReward.asJson)).Append(separator)
				.Append(imgUrl).Append(separator)
				.Append(position).Append(separator)
				.Append(minLevel).Append(separator)
				.Append(cage).Append(separator)
				.Append(hint).Append(separator)
				.Append(released ? 1 : 0).Append(separator)
				.Append(statistics).Append(separator)
				.Append(status);

			return sb.ToString();
		}

		/// <summary>
		/// Copies only descriptive fields; id, currontCount, maxCount, imgUrl, cage, status and
		/// synced stay as they were.
		/// </summary>
		public void Update(AchievementData curData)
		{
			this.title = curData.title;
			this.description = curData.description;
			this.type = curData.type;
			this.achievementReward = curData.achievementReward;
			this.position = curData.position;
			this.minLevel = curData.minLevel;
			this.hint = curData.hint;
			this.released = curData.released;
			this.statistics = curData.statistics;
		}

		public class Reward
		{
			public int coin;
			public int exp;
			public int feather;
			public string bird;
			public string item;
			public string unlockBird;
			public string unlockItem;
			public IDictionary asJson;

			/// <summary>
			/// The source dictionary is kept in asJson so ConvertDataToString can reserialize the
			/// reward exactly as received.
			/// </summary>
			public Reward(IDictionary json)
			{
				coin = Util.OptInt(json, "Coin");
				exp = Util.OptInt(json, "Exp");
				feather = Util.OptInt(json, "Feather");
				bird = Util.OptString(json, "Bird");
				item = Util.OptString(json, "Item");
				unlockBird = Util.OptString(json, "UnlockBird");
				unlockItem = Util.OptString(json, "UnlockItem");

				asJson = json;
			}

			public override string ToString()
			{
				return asJson.ToString();
			}

		}
	}
}
