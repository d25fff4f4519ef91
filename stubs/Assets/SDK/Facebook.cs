// Stand-in for the Facebook SDK's FB class: Init answers at once through its callback; there is no
// account on this machine, so a login answers "not logged in" unless a test has given one with
// SetTestUser.
using System;

public static class FB
{
	static string accountId;
	static bool loggedIn;

	/// <summary>The logged-in user's id; empty until a login succeeds.</summary>
	public static string UserId
	{
		get { return loggedIn ? accountId : string.Empty; }
	}

	/// <summary>Test hook: the account this machine logs in with (null means none); logged out.</summary>
	public static void SetTestUser(string id)
	{
		accountId = id;
		loggedIn = false;
	}

	public static void Init(Action onInitComplete, string appId, bool cookie, bool logging, bool status, bool xfbml, bool frictionlessRequests, Action<bool> onHideUnity, string authResponse)
	{
		if (onInitComplete != null)
		{
			onInitComplete();
		}
	}

	/// <summary>Answers the callback with whether there is an account to log in with.</summary>
	public static void Login(string scope, Action<bool> callback)
	{
		loggedIn = accountId != null;
		if (callback != null)
		{
			callback(loggedIn);
		}
	}
}
