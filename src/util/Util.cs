using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;
using data;

namespace util
{
	/// <summary>
	/// Shared helpers: optional JSON reads, URL coding, time, prices, names, toasts, screen and
	/// file helpers.
	/// </summary>
	public class Util
	{
		/// <summary>
		/// Shorter side of the screen, in pixels, from which the medium and the large resources
		/// are asked for.
		/// </summary>
		private static readonly int MEDIUM_SCREEN_SIDE = 480;
		private static readonly int LARGE_SCREEN_SIDE = 800;

		/// <summary>
		/// Used when the device does not report its density.
		/// </summary>
		private static readonly float DEFAULT_DPI = 160f;

		/// <summary>
		/// Messages longer than this go to the toast's two-line label.
		/// </summary>
		private static readonly int TOAST_SHORT_LENGTH = 30;

		/// <summary>
		/// How far a toast rises, in UI units, while it leaves.
		/// </summary>
		private static readonly float TOAST_RISE = 0.2f;

		/// <summary>
		/// How far, in UI units, a reward floats up into its HUD counter.
		/// </summary>
		private static readonly float ANIMATE_MONEY_RISE = 0.33f;

		private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		#region "JSON"

		/// <summary>
		/// Number under key, or defaultValue when the key is missing, null or not a number.
		/// Numbers may come as JSON numbers, numeric strings or booleans (true is 1); decimals are
		/// cut towards zero.
		/// </summary>
		public static int OptInt(IDictionary json, string key, int defaultValue = 0)
		{
			return (int)OptLong(json, key, defaultValue);
		}

		public static long OptLong(IDictionary json, string key, long defaultValue = 0)
		{
			if (json == null || !json.Contains(key) || json[key] == null)
			{
				return defaultValue;
			}
			object value = json[key];
			if (value is bool)
			{
				return (bool)value ? 1 : 0;
			}
			string text = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
			long number;
			if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
			{
				return number;
			}
			double real;
			if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
			{
				return (long)real;
			}
			return defaultValue;
		}

		/// <summary>
		/// Text under key, or defaultValue when the key is missing or null. Non-string values come
		/// back in their invariant text form.
		/// </summary>
		public static string OptString(IDictionary json, string key, string defaultValue = "")
		{
			if (json == null || !json.Contains(key) || json[key] == null)
			{
				return defaultValue;
			}
			return Convert.ToString(json[key], CultureInfo.InvariantCulture);
		}

		#endregion

		#region "Text"

		/// <summary>
		/// Form encoding: spaces become '+', everything outside letters, digits and -_.!*() is
		/// %XX of its UTF-8 bytes.
		/// </summary>
		public static string UrlEncode(string text)
		{
			return WebUtility.UrlEncode(text);
		}

		public static string URLDecode(string text)
		{
			return WebUtility.UrlDecode(text);
		}

		/// <summary>
		/// True for an optional sign followed by digits that fit an int, and for an empty text
		/// (nothing entered; the clan dialog reads it as 0).
		/// </summary>
		public static bool isInteger(string text)
		{
			int value;
			return text.Length == 0 || int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
		}

		/// <summary>
		/// "#RRGGBB", "RRGGBB" or the same with a trailing alpha pair; without alpha the colour is
		/// opaque.
		/// </summary>
		public static Color32 HexToColor(string hex)
		{
			hex = hex.Trim().TrimStart('#');
			byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
			byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
			byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
			byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
			return new Color32(r, g, b, a);
		}

		/// <summary>
		/// A shuffled copy; the given list keeps its order.
		/// </summary>
		public static IList ShuffleBirdColors(IList colors)
		{
			IList shuffled = new ArrayList(colors);
			for (int i = shuffled.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				object swap = shuffled[i];
				shuffled[i] = shuffled[j];
				shuffled[j] = swap;
			}
			return shuffled;
		}

		public static string GetRandomMaleName()
		{
			return Constants.MALE_PARROT_NAMES[UnityEngine.Random.Range(0, Constants.MALE_PARROT_NAMES.Length)];
		}

		public static string GetRandomFemaleName()
		{
			return Constants.FEMALE_PARROT_NAMES[UnityEngine.Random.Range(0, Constants.FEMALE_PARROT_NAMES.Length)];
		}

		#endregion

		#region "Time"

		/// <summary>
		/// Milliseconds since 1970-01-01 UTC; a local time is converted to UTC first.
		/// </summary>
		public static long GetUnixTimestamp(DateTime time)
		{
			return (long)(time.ToUniversalTime() - UNIX_EPOCH).TotalMilliseconds;
		}

		/// <summary>
		/// The two largest non-zero units, each followed by a space: 90 gives "1m 30s ", 93784
		/// gives "1d 2h ", 0 or less gives "0s ".
		/// </summary>
		public static string convertTimeInSecondsToString(long seconds)
		{
			if (seconds <= 0)
			{
				return "0s ";
			}
			long[] amounts = { seconds / 86400, seconds % 86400 / 3600, seconds % 3600 / 60, seconds % 60 };
			string[] units = { "d ", "h ", "m ", "s " };
			StringBuilder text = new StringBuilder();
			int shown = 0;
			for (int i = 0; i < amounts.Length && shown < 2; i++)
			{
				if (amounts[i] > 0)
				{
					text.Append(amounts[i]).Append(units[i]);
					shown++;
				}
				else if (shown > 0)
				{
					break;
				}
			}
			return text.ToString();
		}

		#endregion

		#region "Prices"

		/// <summary>
		/// Feathers to skip a wait: breed cooldowns come in milliseconds, growing (onAgeUp) in
		/// seconds. A wait within config free_speedup_minutes is free; a longer one costs
		/// instant_grow_feather for every started hour.
		/// </summary>
		public static int CalculateInstantGrowFeather(long time, bool onAgeUp = false)
		{
			ConfigData configData = DataManager.GetInstanse().userData.configData;
			long seconds = onAgeUp ? time : time / 1000;
			if (seconds <= configData.freeSpeedupTime * 60L)
			{
				return 0;
			}
			return (int)((seconds + 3599) / 3600) * configData.instantGrowPrice;
		}

		/// <summary>
		/// Club experience earned with a bird's experience, scaled by config
		/// club_exp_coefficient.
		/// </summary>
		public static int getClubExp(int birdExp)
		{
			return (int)Math.Round(birdExp * DataManager.GetInstanse().userData.configData.clubExpCoefficient);
		}

		/// <summary>
		/// Reports a feather speed-up (type is what was sped up: Hatch, TeenToAdult, CanBreed).
		/// </summary>
		public static void SendSpeedupEvent(GameScene gameScene, string type, int feathers)
		{
			try
			{
				gameScene.googleAnalytics.LogEvent(new EventHitBuilder()
					.SetEventCategory("SpeedUp")
					.SetEventAction(type)
					.SetEventLabel("Feathers: " + feathers)
					.SetEventValue(feathers));
			}
			catch (Exception e)
			{
				Debug.Log(e.Message + "\n" + e.StackTrace);
			}
		}

		#endregion

		#region "Toasts"

		/// <summary>
		/// Shows a message in the middle of the UI for time seconds, then lets it rise and go.
		/// Needs the game scene's ActionManager (its toast prefab) and InputController (its UI
		/// camera).
		/// </summary>
		public static void ShowToastMassage(string message, Color color, float time)
		{
			GameObject toast = NGUITools.AddChild(InputController.GetInstance().uiCamera.gameObject, ActionManager.getInstanse().toastPrefab);
			ToastLabel toastLabel = toast.GetComponent<ToastLabel>();
			bool isLong = message.Length > TOAST_SHORT_LENGTH;
			toastLabel.label.gameObject.SetActive(!isLong);
			toastLabel.longLabel.gameObject.SetActive(isLong);
			UILabel label = isLong ? toastLabel.longLabel : toastLabel.label;
			label.text = message;
			label.color = color;
			iTween.MoveBy(toast, iTween.Hash("y", TOAST_RISE, "delay", time, "time", Constants.TOAST_TIME,
			                                 "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnToastComleted"));
		}

		/// <summary>
		/// Floats "+amount" feathers up into the HUD feather counter and refreshes the HUD, for
		/// rewards that have no object in the tank.
		/// </summary>
		public static void AnimateMoney(string amount, GameScene gameScene)
		{
			GameObject coinObject = NGUITools.AddChild(InputController.GetInstance().uiCamera.gameObject, ActionManager.getInstanse().coinPrefab);
			Vector3 counter = gameScene.feathersLabel.transform.position;
			coinObject.transform.position = new Vector3(counter.x, counter.y - ANIMATE_MONEY_RISE, counter.z);
			CoinPrefab coin = coinObject.GetComponent<CoinPrefab>();
			coin.text.text = "+" + amount;
			coin.SetType(CoinPrefab.seastarType);
			coin.SetValues();
			iTween.MoveBy(coinObject, iTween.Hash("y", ANIMATE_MONEY_RISE, "easetype", iTween.EaseType.easeOutSine,
			                                      "oncomplete", "OnCoinComplete", "time", Constants.TOAST_TIME));
		}

		#endregion

		#region "Screen"

		/// <summary>
		/// Where the ray from the main camera through the screen point meets the plane at depth z.
		/// </summary>
		public static Vector3 GetWorldPositionOnPlane(Vector3 screenPosition, float z = 0)
		{
			Ray ray = Camera.main.ScreenPointToRay(screenPosition);
			float distance = (z - ray.origin.z) / ray.direction.z;
			return ray.origin + ray.direction * distance;
		}

		/// <summary>
		/// Screen diagonal in inches.
		/// </summary>
		public static float GetScreenDiagonal()
		{
			float dpi = Screen.dpi > 0 ? Screen.dpi : DEFAULT_DPI;
			return Mathf.Sqrt((float)Screen.width * Screen.width + (float)Screen.height * Screen.height) / dpi;
		}

		/// <summary>
		/// Stores the screen size, long side first, and picks the resource size asked from the
		/// server by the short side: under 480 px small, under 800 px medium, else large.
		/// </summary>
		public static void ComputeSize()
		{
			Global.SIZE[0] = Math.Max(Screen.width, Screen.height);
			Global.SIZE[1] = Math.Min(Screen.width, Screen.height);
			if (Global.SIZE[1] < MEDIUM_SCREEN_SIDE)
			{
				Global.sizeString = "small";
			}
			else if (Global.SIZE[1] < LARGE_SCREEN_SIDE)
			{
				Global.sizeString = "medium";
			}
			else
			{
				Global.sizeString = "large";
			}
		}

		#endregion

		#region "Files"

		/// <summary>
		/// The file's lines; none when the file does not exist yet.
		/// </summary>
		public static IList<string> ReadLinesFromFile(string path)
		{
			if (!File.Exists(path))
			{
				return new List<string>();
			}
			return new List<string>(File.ReadAllLines(path));
		}

		/// <summary>
		/// Replaces the file with the lines, creating its folder when needed.
		/// </summary>
		public static void WriteLinesToFile(string path, IList<string> lines)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, lines);
		}

		#endregion
	}
}
