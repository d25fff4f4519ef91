// Stand-in for the Google Play Games plugin's PlayGamesPlatform: a sign-in service installed as
// Social.Active. There is no account on this machine, so Authenticate answers false unless a test
// has given one with SetTestUser; SignOut signs the local user out again.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		sealed class User : ILocalUser
		{
			readonly PlayGamesPlatform platform;
			internal User(PlayGamesPlatform platform) { this.platform = platform; }
			public string userName { get; internal set; } = "";
			public string id { get; internal set; } = "";
			public bool authenticated { get; internal set; }
			public void Authenticate(Action<bool> callback) { platform.Authenticate(this, callback); }
		}

		static PlayGamesPlatform instance;
		static string accountId;
		static string accountName;
		readonly User user;

		PlayGamesPlatform()
		{
			user = new User(this);
		}

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayGamesPlatform();
				}
				return instance;
			}
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		/// <summary>Test hook: the account this machine signs in with (a null id means none).</summary>
		public static void SetTestUser(string id, string name)
		{
			accountId = id;
			accountName = name;
		}

		public ILocalUser localUser
		{
			get { return user; }
		}

		public void Authenticate(ILocalUser localUser, Action<bool> callback)
		{
			user.authenticated = accountId != null;
			user.id = accountId ?? "";
			user.userName = accountName ?? "";
			if (callback != null)
			{
				callback(user.authenticated);
			}
		}

		public void SignOut()
		{
			user.authenticated = false;
			user.id = "";
			user.userName = "";
		}
	}
}
