// Stand-in for the Facebook SDK's FB class: Init answers at once through its callback; there is no
// account on this machine, so a login answers "not logged in".
using System;

public static class FB
{
	/// <summary>The logged-in user's id; empty, as nobody logs in here.</summary>
	public static string UserId
	{
		get { return string.Empty; }
	}

	public static void Init(Action onInitComplete, string appId, bool cookie, bool logging, bool status, bool xfbml, bool frictionlessRequests, Action<bool> onHideUnity, string authResponse)
	{
		if (onInitComplete != null)
		{
			onInitComplete();
		}
	}

	/// <summary>Answers the callback with false: the login did not happen.</summary>
	public static void Login(string scope, Action<bool> callback)
	{
		if (callback != null)
		{
			callback(false);
		}
	}
}
