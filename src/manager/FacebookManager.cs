namespace manager
{
	/// <summary>
	/// Facebook sign-in. A successful login links the Facebook account to the player on the
	/// server, so the progress can be restored on another device.
	/// </summary>
	public class FacebookManager
	{
		private static readonly string PERMISSIONS = "public_profile,user_friends";
		private static readonly string SOCIAL_TYPE = "fb";

		private static FacebookManager instance;

		private FacebookManager()
		{
		}

		public static FacebookManager GetInstance()
		{
			if (instance == null)
			{
				instance = new FacebookManager();
			}
			return instance;
		}

		public static void ClearInstance()
		{
			instance = null;
		}

		/// <summary>
		/// A refused or failed login changes nothing; the player stays without a Facebook id.
		/// </summary>
		public void FacebookLogin()
		{
			FB.Login(PERMISSIONS, OnLoginResult);
		}

		private void OnLoginResult(bool loggedIn)
		{
			if (!loggedIn)
			{
				return;
			}
			string fbId = FB.UserId;
			var requestObject = new HttpClientManager.RequestObject();
			requestObject.onSuccess += delegate(object jsonObject) {
				DataManager.GetInstanse().userData.fbId = fbId;
			};
			HttpClientManager.getInstance().UpdateGooglePlusOrFbMap(fbId, SOCIAL_TYPE, requestObject);
		}
	}
}
