// Part of the Unity engine stand-in: the social platform. The default one has no account on this
// machine: Authenticate answers false. A sign-in stand-in (or a test) installs its own in Social.Active.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void Authenticate(ILocalUser user, Action<bool> callback);
	}

	public class Local : ISocialPlatform
	{
		sealed class User : ILocalUser
		{
			readonly Local platform;
			internal User(Local platform) { this.platform = platform; }
			public string userName => "";
			public string id => "";
			public bool authenticated => false;
			public void Authenticate(Action<bool> callback) => platform.Authenticate(this, callback);
		}

		ILocalUser user;
		public ILocalUser localUser => user ??= new User(this);
		public void Authenticate(ILocalUser user, Action<bool> callback) => callback?.Invoke(false);
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform active;
		public static ISocialPlatform Active { get => active ??= new Local(); set => active = value; }
		public static ILocalUser localUser => Active.localUser;
	}
}
