// Facebook SDK stand-in (Facebook.Unity.FB): sign-in as one local user, Graph answers from a small store; app events go nowhere.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public static class FB
	{
		// One person of the stand-in's store.
		public class Person
		{
			public string Id;
			public string Name;

			public Person(string id, string name)
			{
				Id = id;
				Name = name;
			}
		}

		// Every AppRequest's recipients, in order.
		public static readonly List<string[]> SentRequests = new List<string[]>();
		// Every story posted (the Graph path, e.g. "me/ns:completed"), in order.
		public static readonly List<string> PostedStories = new List<string>();

		static Person me;
		static List<Person> friends;
		static List<Person> invitableFriends;
		static int requestCounter;

		/// <summary>
		/// Fixed here, whereas the SDK returns the app id set in the project's Facebook settings.
		/// </summary>
		public static string AppId { get { return "100000000000000"; } }
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get; private set; }

		// The signed-in user: FB_USER_ID / FB_USER_NAME from the environment, with defaults.
		public static Person Me
		{
			get
			{
				if (me == null)
				{
					me = new Person(Setting("FB_USER_ID", "100000000000001"), Setting("FB_USER_NAME", "Local Player"));
				}
				return me;
			}
		}

		// Friends who play the game (me/friends).
		public static List<Person> Friends
		{
			get
			{
				if (friends == null)
				{
					friends = new List<Person> {
						new Person("100000000000011", "Anna Friend"),
						new Person("100000000000012", "Ben Friend"),
						new Person("100000000000013", "Cara Friend"),
					};
				}
				return friends;
			}
		}

		// Friends who do not play yet (me/invitable_friends); their ids are invite tokens, as Facebook gives.
		public static List<Person> InvitableFriends
		{
			get
			{
				if (invitableFriends == null)
				{
					invitableFriends = new List<Person> {
						new Person("invite-token-21", "Dana Invitable"),
						new Person("invite-token-22", "Eli Invitable"),
					};
				}
				return invitableFriends;
			}
		}

		static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		// FB_PICTURE_URL may hold a picture address with {0} for the id; without it the pictures have no address.
		static string PictureUrl(string id)
		{
			string format = Environment.GetEnvironmentVariable("FB_PICTURE_URL");
			return string.IsNullOrEmpty(format) ? string.Empty : string.Format(format, id);
		}

		/// <summary>
		/// onHideUnity is never called here, while the SDK calls it when its own screens hide or
		/// show the game; authResponse is ignored.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		/// <summary>
		/// Does nothing here; the SDK logs an app activation event.
		/// </summary>
		public static void ActivateApp()
		{
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			LogIn(permissions, callback);
		}

		/// <summary>
		/// No login dialog is shown: every asked permission is granted and kept with those already
		/// held, and the callback runs at once, whereas in the SDK the player may cancel or decline
		/// permissions.
		/// </summary>
		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			List<string> granted = new List<string>();
			if (AccessToken.CurrentAccessToken != null)
			{
				granted.AddRange(AccessToken.CurrentAccessToken.Permissions);
			}
			if (permissions != null)
			{
				foreach (string p in permissions)
				{
					if (!granted.Contains(p))
					{
						granted.Add(p);
					}
				}
			}
			AccessToken.CurrentAccessToken = new AccessToken("local-token-" + Me.Id, Me.Id, granted);
			IsLoggedIn = true;

			Dictionary<string, object> raw = new Dictionary<string, object>();
			raw.Add("access_token", AccessToken.CurrentAccessToken.TokenString);
			raw.Add("user_id", Me.Id);
			raw.Add("permissions", granted);
			LoginResult result = new LoginResult();
			result.RawResult = Json.Serialize(raw);
			result.AccessToken = AccessToken.CurrentAccessToken;
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void LogOut()
		{
			IsLoggedIn = false;
			AccessToken.CurrentAccessToken = null;
		}

		// Answers "me", "me/friends", "me/invitable_friends", "<id>/picture" and story posts "me/<ns>:<action>".
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			GraphResult result = new GraphResult();
			int q = query.IndexOf('?');
			string path = (q < 0 ? query : query.Substring(0, q)).Trim('/');
			Dictionary<string, string> args = QueryArgs(q < 0 ? string.Empty : query.Substring(q + 1));

			if (!IsLoggedIn)
			{
				result.Error = "An active access token must be used to query information about the current user.";
			}
			else if (method == HttpMethod.GET && path == "me")
			{
				result.RawResult = Json.Serialize(PersonJson(Me));
			}
			else if (method == HttpMethod.GET && path == "me/friends")
			{
				result.RawResult = Json.Serialize(ListJson(Friends, args));
			}
			else if (method == HttpMethod.GET && path == "me/invitable_friends")
			{
				result.RawResult = Json.Serialize(ListJson(InvitableFriends, args));
			}
			else if (method == HttpMethod.GET && path.EndsWith("/picture"))
			{
				// A blank 50x50 texture stands for any picture, whatever size the query asks for;
				// the SDK answers with the real image.
				result.Texture = new Texture2D(50, 50);
				result.RawResult = string.Empty;
			}
			else if (method == HttpMethod.POST && path.StartsWith("me/") && path.Contains(":"))
			{
				Dictionary<string, object> raw = new Dictionary<string, object>();
				raw.Add("id", "story-" + (++requestCounter));
				result.RawResult = Json.Serialize(raw);
				PostedStories.Add(path);
			}
			else
			{
				result.Error = "Unsupported request: " + query;
			}

			if (callback != null)
			{
				callback(result);
			}
		}

		static Dictionary<string, string> QueryArgs(string query)
		{
			Dictionary<string, string> args = new Dictionary<string, string>();
			foreach (string pair in query.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				if (eq > 0)
				{
					args[pair.Substring(0, eq)] = pair.Substring(eq + 1);
				}
			}
			return args;
		}

		static Dictionary<string, object> PersonJson(Person person)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("url", PictureUrl(person.Id));
			data.Add("is_silhouette", string.IsNullOrEmpty(PictureUrl(person.Id)));
			Dictionary<string, object> picture = new Dictionary<string, object>();
			picture.Add("data", data);

			Dictionary<string, object> json = new Dictionary<string, object>();
			json.Add("name", person.Name);
			json.Add("id", person.Id);
			json.Add("picture", picture);
			return json;
		}

		// One page holding everyone from "offset" on; no "next", so the caller's paging ends here.
		static Dictionary<string, object> ListJson(List<Person> people, Dictionary<string, string> args)
		{
			int offset = 0;
			if (args.ContainsKey("offset"))
			{
				int.TryParse(args["offset"], out offset);
			}
			List<object> data = new List<object>();
			foreach (Person person in people.Skip(offset))
			{
				data.Add(PersonJson(person));
			}

			Dictionary<string, object> cursors = new Dictionary<string, object>();
			cursors.Add("before", "cursor-start");
			cursors.Add("after", "cursor-end");
			Dictionary<string, object> paging = new Dictionary<string, object>();
			paging.Add("cursors", cursors);

			Dictionary<string, object> json = new Dictionary<string, object>();
			json.Add("data", data);
			json.Add("paging", paging);
			return json;
		}

		// Reports the ids it was given; without any (a friend selector), the playing friends not excluded.
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			// No dialog is shown and the result is never cancelled or in error, unlike the SDK;
			// filters, maxRecipients, data and title are ignored.
			List<string> recipients;
			if (to != null)
			{
				recipients = new List<string>(to);
			}
			else
			{
				List<string> excluded = excludeIds == null ? new List<string>() : new List<string>(excludeIds);
				recipients = Friends.Select(p => p.Id).Where(id => !excluded.Contains(id)).ToList();
			}
			SentRequests.Add(recipients.ToArray());

			AppRequestResult result = new AppRequestResult();
			result.RequestID = "request-" + (++requestCounter);
			result.To = recipients;
			Dictionary<string, object> raw = new Dictionary<string, object>();
			raw.Add("request", result.RequestID);
			raw.Add("to", recipients);
			result.RawResult = Json.Serialize(raw);
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
		}
	}
}
