/*
 * Models a goal: its definition, its reward, optional colour parameters and its progress. A goal
 * is built either from a server JSON dictionary, which starts it as STATUS_UNDETERMINED, or from a
 * separator-joined string. ConvertDataToString writes that string in the same field order, so
 * saved progress (CurCount, Status) round-trips. GetSmallDescription fills a caller-supplied
 * format string according to Type, looking names up in the shop and config data. Update refreshes
 * definition fields from a newer copy while keeping this goal's id, targets and progress.
 */
using System.Collections;
using System.Text;
using UnityEngine;

namespace data
{
	public class GoalData
	{
		/// <summary>
		/// Goal type codes compared against Type; the numbering has gaps, and GetSmallDescription
		/// handles only some of them specially.
		/// </summary>
		public const int TYPE_HAVE_X_BIRD_Y_ID_Z_CAGE = 1;
		public const int TYPE_HAVE_X_ITEM_Y_ID_Z_CAGE = 2;
		public const int TYPE_GET_X_OF_Y_ITEM = 4;
		public const int TYPE_HAVE_CAGE = 5;
		public const int TYPE_BREED_EXACT_BIRD = 6;
		public const int TYPE_PASS_LEVEL = 9;
		public const int TYPE_HAVE_X_BIRD_Y_SPECIE_Z_CAGE = 10;
		public const int TYPE_HAVE_X_ITEM_Y_CAGE = 12;
		public const int TYPE_HELP_NEIGHBORS = 13;
		public const int TYPE_LOVE_BIRD = 14;
		public const int TYPE_FEED_BIRD = 15;
		public const int TYPE_CLEAN_CAGE = 16;
		public const int TYPE_MINI_GAME = 17;
		public const int TYPE_COIN_SPENDER = 18;
        public const int TYPE_EMPTY_CHEST = 21;
        public const int TYPE_BREED = 22;
        public const int TYPE_BUY_THEME = 24;
	    public const int TYPE_HAVE_X_FRIEND = 25;
	    public const int TYPE_JOIN_CHAT_ROOM = 26;
	    public const int TYPE_RESPIN = 27;
	    public const int TYPE_PUT_GIFT = 28;
	    public const int TYPE_HAVE_X_OF_Y_BIRDS_WITH_W_AMOUNT_OF_COLORS_IN_Z_CAGE = 29;
	    public const int TYPE_HAVE_X_OF_Y_BIRDS_WITH_W_EXACT_COLORS_IN_Z_CAGE = 30;
	    public const int TYPE_SELL_X_BIRD = 31;

		/// <summary>
		/// Progress states stored in Status; only the string constructor restores a saved value,
		/// while the JSON constructor always sets 0.
		/// </summary>
		public static readonly int STATUS_UNDETERMINED = 0;
		public static readonly int STATUS_COMPLETED = 1;
		public static readonly int STATUS_CURRENT = 2;
		public static readonly int STATUS_CLAIMED = 3;

		public long Id{ get; set; }

		public string Title{ get; set; }

		public string Description{ get; set; }

		/// <summary>
		/// Type-dependent target: the level for TYPE_PASS_LEVEL, and a bird or item id or a specie
		/// index for the others; 0 makes descriptions use only Count and Cage.
		/// </summary>
		public int Value{ get; set; }

		public int Count{ get; set; }

		public int Type{ get; set; }

		public Reward GoalReward{ get; set; }

		public GoalParams goalParams{ get; set; }

		public string ImgUrl{ get; set; }

		public int MaxLevel{ get; set; }

		public int Position{ get; set; }

		public int MinLevel{ get; set; }

		/// <summary>
		/// Cage number the goal applies to; 0 leaves the cage out of descriptions.
		/// </summary>
		public int Cage{ get; set; }

		public string Hint{ get; set; }

		public bool Released{ get; set; }

		public string Statistics{ get; set; }

		public int Status{ get; set; }


		/// <summary>
		/// Progress counter; it is set only by the string constructor here and is written back by
		/// ConvertDataToString.
		/// </summary>
		public int CurCount{ get; set; }

		public int Synced{ get; set; }

		public bool IsIconNowLoading{ get; set; }


		public GoalData ()
		{
		}

		public GoalData (IDictionary json)
		{
			Id = util.Util.OptLong (json, "goal_id", 0);
			Title = util.Util.OptString (json, "title", null);
			Description = util.Util.OptString (json, "description", null);
			Value = util.Util.OptInt (json, "value", 0);
			Count = util.Util.OptInt (json, "count", 0);
			Type = util.Util.OptInt (json, "goal_type", 0);
			// The reward arrives as JSON text, so it is parsed a second time into its own
			// dictionary, which Reward keeps for re-serialization.
			GoalReward = new Reward ((IDictionary)MiniJSON.Json.Deserialize (json ["reward"].ToString ()));
			ImgUrl = util.Util.OptString (json, "img_url", null);
			MaxLevel = util.Util.OptInt (json, "max_level", 0);
			Position = util.Util.OptInt (json, "position", 0);
			MinLevel = util.Util.OptInt (json, "min_level", 0);
			Cage = util.Util.OptInt (json, "cage", 0);
			Hint = util.Util.OptString (json, "hint", null);
			// Only 1 counts as released; any other value, including the fallback 0, gives false.
			Released = (util.Util.OptInt (json, "released", 0) == 1) ? true : false;
			Statistics = util.Util.OptString (json, "statistics", null);
			// Params are parsed only when a non-empty value is present; otherwise goalParams stays
			// null.
			if (util.Util.OptString (json, "params", string.Empty) != string.Empty) 
			{
				goalParams = new GoalParams ((IDictionary)MiniJSON.Json.Deserialize (json ["params"].ToString ()));
			}
			Status = STATUS_UNDETERMINED;
		}

		public GoalData (string goalStr, string separator)
		{
			// StringSplitOptions.None keeps empty fields, so each value stays at its fixed index
			// even when Title, Hint or another text is empty; the separator must not occur inside
			// any text field.
			string[] readData = goalStr.Split(new string[]{separator}, System.StringSplitOptions.None);
			Id = long.Parse (readData [0]);
			Title = readData [1];
			Description = readData [2];
			Value = int.Parse (readData [3]);
			Count = int.Parse (readData [4]);
			Type = int.Parse (readData [5]);
			GoalReward = new Reward ((IDictionary)MiniJSON.Json.Deserialize (readData [6]));
			ImgUrl = readData [7];
			MaxLevel = int.Parse (readData [8]);
			Position = int.Parse (readData [9]);
			MinLevel = int.Parse (readData [10]);
			Cage = int.Parse (readData [11]);
			Hint = readData [12];
			Released = int.Parse(readData[13]) == 1 ? true : false;
			Statistics = readData [14];
			CurCount = int.Parse (readData [15]);
			Status = int.Parse (readData [16]);
			// Index 17 is optional because ConvertDataToString appends params only when they
			// exist; a string of 17 fields loads with goalParams left null.
			int paramsIndex = 17;
			if (readData.Length > paramsIndex && MiniJSON.Json.Deserialize (readData [paramsIndex]) != null)
			{
				goalParams = new GoalParams ((IDictionary)MiniJSON.Json.Deserialize (readData [paramsIndex]));
			}
		}

        /// <summary>
        /// Writes fields 0 to 16 in the exact order the string constructor reads them. GoalReward
        /// must be set, because its asJson is serialized unconditionally. Null text fields append
        /// nothing, so they read back as empty strings.
        /// </summary>
        public string ConvertDataToString(string separator)
        {
            StringBuilder goalDataStr = new StringBuilder();
            goalDataStr.Append(Id)
                .Append(separator)
                .Append(Title)
                .Append(separator)
                .Append(Description)
                .Append(separator)
                .Append(Value)
                .Append(separator)
                .Append(Count)
                .Append(separator)
                .Append(Type)
                .Append(separator)
                .Append(MiniJSON.Json.Serialize(GoalReward.asJson))
                .Append(separator)
                .Append(ImgUrl)
                .Append(separator)
                .Append(MaxLevel)
                .Append(separator)
                .Append(Position)
                .Append(separator)
                .Append(MinLevel)
                .Append(separator)
                .Append(Cage)
                .Append(separator)
                .Append(Hint)
                .Append(separator)
                .Append((Released) ? 1 : 0)
                .Append(separator)
                .Append(Statistics)
                .Append(separator)
                .Append(CurCount)
                .Append(separator)
                .Append(Status);
            // Adds the 18th field only when params exist, which matches the length check in the
            // string constructor.
            if (this.goalParams != null && this.goalParams.asJson != null)
            {
                goalDataStr.Append(separator).Append(MiniJSON.Json.Serialize(this.goalParams.asJson));
               
            }
            return goalDataStr.ToString();
        }

        /// <summary>
        /// Fills format with Count and, depending on Type, a level, a bird, item or specie name,
        /// and the cage. Returns null when a needed bird or item is not found, or when Value is
        /// non-zero and Type has no case below. string.Format ignores surplus arguments but throws
        /// if format references more than are passed. Example: Type 9, Value 12 and format "Reach
        /// level {0}" give "Reach level 12".
        /// </summary>
        public string GetSmallDescription(string format)
		{
			if (Type == TYPE_PASS_LEVEL)
			{
				return string.Format(format, Value);
			}

			// With no Value target the type is not consulted: Count alone is used, or Count and
			// Cage when a cage is set.
			if (Value == 0 && Cage == 0)
			{
				return string.Format(format, Count);
			}
			else if (Value == 0 && Cage != 0)
			{
                return string.Format(format, Count, Cage);
			}
			else
			{
				if (Type == TYPE_HAVE_X_BIRD_Y_ID_Z_CAGE)
				{
                    // When the bird is not found, both conditions fail and control falls through
                    // to return null.
                    if (Cage == 0 && manager.ShopDataManager.GetInstance().GetBirdById(Value.ToString()) != null) 
                    {
                        // With no cage, the bird lookup result is checked for null,
                        // like the cage branch.
                        return string.Format(format, Count, manager.ShopDataManager.GetInstance().GetBirdById(Value.ToString()).Title);
                    } 
                    else if (manager.ShopDataManager.GetInstance().GetBirdById(Value.ToString()) != null)
                    {
                        return string.Format(format, Count, manager.ShopDataManager.GetInstance().GetBirdById(Value.ToString()).Title, Cage);
                    }
				}
				else if (Type == TYPE_HAVE_X_BIRD_Y_SPECIE_Z_CAGE)
				{
					if (Cage == 0)
					{
						// Value indexes the configured specie collection directly, so it must be a
						// valid index there.
						return string.Format(format, Count, DataManager.GetInstanse ().userData.configData.specie[Value]);
					}
					else
					{
						return string.Format(format, Count, DataManager.GetInstanse ().userData.configData.specie[Value], Cage);
					}
				}
                else if (Type == TYPE_HAVE_X_ITEM_Y_ID_Z_CAGE)
                {
                    if (Cage == 0 && manager.ShopDataManager.GetInstance().GetItemById(Value.ToString()) != null) 
                    {
                        return string.Format(format, Count, manager.ShopDataManager.GetInstance().GetItemById(Value.ToString()).Name);
                    } 
                    else if (manager.ShopDataManager.GetInstance().GetItemById(Value.ToString()) != null)
                    {
                        return string.Format(format, Count, manager.ShopDataManager.GetInstance().GetItemById(Value.ToString()).Name, Cage);
                    }
                }

                else if (Type == TYPE_BREED_EXACT_BIRD)
                {
                    // Both branches pass Count and the specie name; Cage is not used for this
                    // type.
                    if (Cage == 0) 
                    {
                        return string.Format (format, Count, DataManager.GetInstanse ().userData.configData.specie [Value] );
                    } 
                    else 
                    {
                        return string.Format (format, Count, DataManager.GetInstanse ().userData.configData.specie [Value] );                    
                    }
                }
                else if (Type == TYPE_GET_X_OF_Y_ITEM && manager.ShopDataManager.GetInstance().GetItemById(Value.ToString()) != null)
                {
                    return string.Format (format, Count, manager.ShopDataManager.GetInstance().GetItemById(Value.ToString()).Name);
                }
			}
			return null;
		}

		/// <summary>
		/// Copies only definition fields from the other goal; Id, Value, Count, Cage, ImgUrl and
		/// the progress fields CurCount and Status keep their current values.
		/// </summary>
		public void Update(GoalData curData)
		{
            Title = curData.Title;
			Description = curData.Description;
            Type = curData.Type;
			GoalReward = curData.GoalReward;
			MaxLevel = curData.MaxLevel;
			Position = curData.Position;
			MinLevel = curData.MinLevel;
			goalParams = curData.goalParams;
			Hint = curData.Hint;
			Released = curData.Released;
			Statistics = curData.Statistics;
		}

		/// <summary>
		/// Reward granted on completion, read from capitalized keys; asJson keeps the source
		/// dictionary so ConvertDataToString can serialize it back.
		/// </summary>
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

			public Reward(IDictionary json)
			{
				coin = util.Util.OptInt (json, "Coin", 0);
				exp = util.Util.OptInt (json, "Exp", 0);
				feather = util.Util.OptInt (json, "Feather", 0);
				bird = util.Util.OptString (json, "Bird", null);
				item = util.Util.OptString (json, "Item", null);
				unlockBird = util.Util.OptString (json, "UnlockBird", null);
				unlockItem = util.Util.OptString (json, "UnlockItem", null);
				asJson = json;
			}

			public override string ToString ()
			{
				return asJson.ToString ();
			}
		}

		/// <summary>
		/// Optional colour parameters; colours and baseColoursNames stay null when their keys are
		/// absent, and asJson is kept for serialization.
		/// </summary>
		public class GoalParams
		{
			public IDictionary asJson;
			public int coloursCount;
			public IList colours;
			public IList baseColoursNames;
			public GoalParams(IDictionary json)
			{
				coloursCount = util.Util.OptInt(json, "colours_count", 0);
				if(json.Contains("colours"))
				{
					colours = (IList)json["colours"];
				}
				if(json.Contains("base_colour_names"))
				{
					baseColoursNames = (IList)json["base_colour_names"];
				}
				asJson = json;
			}
		}
	}
}
