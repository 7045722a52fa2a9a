// Stand-in for the Prime31 Facebook and Twitter plug-in for Android. Sign-in services are not rebuilt: the stand-in plays
// the account that the host gives it (or a failed sign-in) and raises the plug-in's events in the order the game waits for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	public enum FacebookSessionDefaultAudience { None, OnlyMe, Friends, Everyone }

	public static class Utils
	{
		public static void logObject(object obj) { Debug.Log(obj); }
	}

	// a response that prints its entries, as the plug-in's JSON does
	public class ResponseTable : Hashtable
	{
		public override string ToString() { return "{" + string.Join(", ", this.Cast<DictionaryEntry>().Select(e => e.Key + ": " + e.Value)) + "}"; }
	}

	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action reauthorizationSucceededEvent;
		public static event Action<string> reauthorizationFailedEvent;
		public static event Action<object> graphRequestCompletedEvent;
		public static event Action<string> graphRequestFailedEvent;

		static FacebookManager()
		{
			Driver.onReset += () =>
			{
				sessionOpenedEvent = reauthorizationSucceededEvent = null;
				reauthorizationFailedEvent = graphRequestFailedEvent = null;
				graphRequestCompletedEvent = null;
			};
		}

		internal static void SessionOpened() { sessionOpenedEvent?.Invoke(); }
		internal static void Reauthorized(bool succeeded)
		{
			if (succeeded) reauthorizationSucceededEvent?.Invoke();
			else reauthorizationFailedEvent?.Invoke("the user refused the publish permissions");
		}
	}

	public static class FacebookAndroid
	{
		// the signed-in account, set by the host; signInFails makes the sign-in fail
		public static string accountId = "100001";
		public static bool signInFails;
		public static bool loggedIn;

		static FacebookAndroid() { Driver.onReset += () => loggedIn = signInFails = false; }

		public static void init(bool printDebug) { }

		public static void loginWithReadPermissions(string[] permissions)
		{
			loggedIn = true;
			FacebookManager.SessionOpened();
		}

		public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience audience)
		{
			FacebookManager.Reauthorized(!signInFails);
		}

		public static void logout() { loggedIn = false; }
	}

	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();
		public List<string> posts = new List<string>();

		public void graphRequest(string graphPath, Action<string, object> completionHandler)
		{
			// Any graph path gets the same answer here, the account id alone, handed to the
			// handler before graphRequest returns; the plug-in asks Facebook's Graph API for that
			// path and answers once the request comes back.
			completionHandler(null, new ResponseTable { { "id", FacebookAndroid.accountId } });
		}

		public void postMessage(string message, Action<string, object> completionHandler)
		{
			posts.Add(message);
			completionHandler(null, new ResponseTable { { "id", FacebookAndroid.accountId + "_" + posts.Count } });
		}
	}

	// the plug-in answers a request through UnitySendMessage: on the next frame, after the call that asked has returned
	class RequestAnswer : MonoBehaviour
	{
		Action answer;
		internal static void Later(Action answer) { GameObject go = new GameObject("Prime31Answer"); DontDestroyOnLoad(go); go.AddComponent<RequestAnswer>().answer = answer; }
		void Update() { Destroy(gameObject); answer(); }
	}

	public static class TwitterAndroidManager
	{
		public static event Action<string> loginDidSucceedEvent;
		public static event Action<string> loginDidFailEvent;
		public static event Action<object> requestSucceededEvent;
		public static event Action<string> requestFailedEvent;
		public static event Action twitterInitializedEvent;

		static TwitterAndroidManager()
		{
			Driver.onReset += () => loginDidSucceedEvent = loginDidFailEvent = requestFailedEvent = null;
			Driver.onReset += () => { requestSucceededEvent = null; twitterInitializedEvent = null; };
		}

		internal static void Initialized() { twitterInitializedEvent?.Invoke(); }
		internal static void LoginSucceeded(string screenName) { loginDidSucceedEvent?.Invoke(screenName); }
		internal static void LoginFailed(string error) { loginDidFailEvent?.Invoke(error); }
		internal static void RequestSucceeded(object response) { requestSucceededEvent?.Invoke(response); }
		internal static void RequestFailed(string error) { requestFailedEvent?.Invoke(error); }
	}

	public static class TwitterAndroid
	{
		// the signed-in account, set by the host; signInFails makes the sign-in fail
		public static string screenName = "lorlelix_fan";
		public static string accountId = "200002";
		public static string imageUrl = "http://pbs.twimg.example/profile_images/200002/avatar.png";
		public static bool signInFails;
		static bool loggedIn;
		static string lastStatus;

		static TwitterAndroid() { Driver.onReset += () => { loggedIn = signInFails = false; lastStatus = null; }; }

		public static void init(string consumerKey, string consumerSecret) { TwitterAndroidManager.Initialized(); }

		public static void showLoginDialog()
		{
			loggedIn = !signInFails;
			if (loggedIn) TwitterAndroidManager.LoginSucceeded(screenName);
			else TwitterAndroidManager.LoginFailed("login cancelled");
		}

		public static void performRequest(string methodType, string path, Dictionary<string, string> parameters)
		{
			if (path == "/1.1/users/show.json" && parameters["screen_name"] == screenName)
				RequestAnswer.Later(() => TwitterAndroidManager.RequestSucceeded(new ResponseTable { { "id_str", accountId }, { "screen_name", screenName }, { "profile_image_url", imageUrl } }));
			else
				RequestAnswer.Later(() => TwitterAndroidManager.RequestFailed("unknown request " + path));
		}

		// the same text twice in a row is refused as a duplicate
		public static void postUpdate(string status)
		{
			bool duplicate = status == lastStatus;
			lastStatus = status;
			RequestAnswer.Later(() => TwitterAndroidManager.RequestSucceeded(duplicate ? new ResponseTable { { "message", "Status is a duplicate." } } : new ResponseTable { { "message", status }, { "text", status } }));
		}

		public static bool isLoggedIn() { return loggedIn; }
		public static void logout() { loggedIn = false; }
	}
}
