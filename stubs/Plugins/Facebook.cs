// Stands in for the Facebook SDK: a sign-in that never logs in; each call answers its callback with an FBResult whose Error is set.
using System;
using System.Collections.Generic;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);

	public class FBResult
	{
		public FBResult(string text, string error) { Text = text; Error = error; }

		public string Text { get; private set; }
		public string Error { get; private set; }
	}

	public static class FB
	{
		const string NoService = "Facebook is not available: not logged in";

		public static bool IsLoggedIn { get { return false; } }
		public static string UserId { get { return ""; } }

		// Initialising needs no service: it completes at once. The game is never hidden.
		public static void Init(Action onInitComplete, Action<bool> onHideUnity = null)
		{
			if (onInitComplete != null) onInitComplete();
		}

		public static void GetAuthResponse(FacebookDelegate callback) { Answer(callback); }

		public static void Login(string scope, FacebookDelegate callback) { Answer(callback); }

		public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription,
			string picture, string mediaSource, string actionName, string actionLink, string reference,
			Dictionary<string, string[]> properties, FacebookDelegate callback)
		{
			Answer(callback);
		}

		static void Answer(FacebookDelegate callback)
		{
			if (callback != null) callback(new FBResult("", NoService));
		}
	}
}
