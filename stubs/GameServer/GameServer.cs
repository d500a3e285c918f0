// Game server stand-in: an HttpListener on 127.0.0.1 answering the mobile build's endpoints from an in-memory store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

// Requests are form posts to <base>/<name>.jsp with token=<JSON> and d=y. Replies are
// {"code":"OK","success":true,"data":{...}} or {"code":"<reason>","success":false,"message":"..."};
// data always carries "time" and "servertime" (milliseconds since the Unix epoch).
public static class GameServer
{
	class Player
	{
		public string fbid;
		public string name = string.Empty;
		public string photo = string.Empty;
		public int stage;
		public int clearstage;
		public int chapter;
		public int totalstar;
		public int coin = 0;
		public int life = 5;
		public Dictionary<int, int> scores = new Dictionary<int, int>();
		public List<string> friends = new List<string>();
		// Milliseconds of the last heart sent to each friend.
		public Dictionary<string, long> lifeSent = new Dictionary<string, long>();
	}

	class Mail
	{
		public string id;
		public int type;
		public string sender;
		public int chapter;
		public long expiredAt;
	}

	static readonly object sync = new object();
	static HttpListener listener;
	static readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
	static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
	static readonly Dictionary<string, List<Mail>> mailboxes = new Dictionary<string, List<Mail>>();
	static int counter;

	// The version the server reports; a newer one than the game's makes it offer an update.
	public static string Version = "1.0";

	public static string BaseUrl { get; private set; }

	// Starts on a free port and returns the base address, ending in "/".
	public static string Start()
	{
		if (listener != null)
		{
			return BaseUrl;
		}
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();

		BaseUrl = "http://127.0.0.1:" + port + "/";
		listener = new HttpListener();
		listener.Prefixes.Add(BaseUrl);
		listener.Start();
		HttpListener current = listener;
		Task.Run(() => Serve(current));

		// The Facebook stand-in's friends play the game too, a few stages each.
		int n = 0;
		foreach (Facebook.Unity.FB.Person friend in Facebook.Unity.FB.Friends)
		{
			n++;
			AddPlayer(friend.Id, friend.Name, n * 2, n * 5, new Dictionary<int, int> { { 0, n * 1000 }, { 1, n * 800 } });
		}
		// and the signed-in user's mailbox holds a heart from the first and a heart request from the second
		AddMail(Facebook.Unity.FB.Friends[0].Id, Facebook.Unity.FB.Me.Id, 0, -1);
		AddMail(Facebook.Unity.FB.Friends[1].Id, Facebook.Unity.FB.Me.Id, 1, -1);
		return BaseUrl;
	}

	public static void Stop()
	{
		if (listener == null)
		{
			return;
		}
		HttpListener current = listener;
		listener = null;
		BaseUrl = null;
		current.Close();
		lock (sync)
		{
			players.Clear();
			sessions.Clear();
			mailboxes.Clear();
		}
	}

	// Registers a player as if they had played: used to seed friends of the signed-in user.
	public static void AddPlayer(string fbid, string name, int clearstage, int totalstar, Dictionary<int, int> scores)
	{
		lock (sync)
		{
			Player p = GetPlayer(fbid);
			p.name = name;
			p.clearstage = clearstage;
			p.stage = clearstage;
			p.totalstar = totalstar;
			if (scores != null)
			{
				foreach (KeyValuePair<int, int> s in scores)
				{
					p.scores[s.Key] = s.Value;
				}
			}
		}
	}

	// Puts a mail from sender into target's mailbox, as sendMail does; returns its id.
	public static string AddMail(string sender, string target, int type, int chapter)
	{
		lock (sync)
		{
			Mail mail = new Mail();
			mail.id = "mail-" + (++counter);
			mail.type = type;
			mail.sender = sender;
			mail.chapter = chapter;
			mail.expiredAt = Now() + 7L * 24 * 3600 * 1000;
			if (!mailboxes.ContainsKey(target))
			{
				mailboxes[target] = new List<Mail>();
			}
			mailboxes[target].Add(mail);
			return mail.id;
		}
	}

	// How many mails of the type from sender wait in target's mailbox (for tests).
	public static int CountMail(string sender, string target, int type)
	{
		lock (sync)
		{
			List<Mail> box;
			return mailboxes.TryGetValue(target, out box) ? box.FindAll(m => m.sender == sender && m.type == type).Count : 0;
		}
	}

	static async Task Serve(HttpListener l)
	{
		while (l.IsListening)
		{
			HttpListenerContext ctx;
			try
			{
				ctx = await l.GetContextAsync();
			}
			catch (Exception)
			{
				return;
			}
			try
			{
				string reply = Handle(ctx.Request);
				byte[] bytes = Encoding.UTF8.GetBytes(reply);
				ctx.Response.ContentType = "application/json; charset=utf-8";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
			catch (Exception)
			{
				try { ctx.Response.Abort(); } catch (Exception) { }
			}
		}
	}

	static string Handle(HttpListenerRequest request)
	{
		string body;
		using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
		{
			body = reader.ReadToEnd();
		}
		Dictionary<string, string> form = ParseForm(request.ContentType, body);
		string name = request.Url.AbsolutePath.Trim('/');
		name = name.Substring(name.LastIndexOf('/') + 1);
		if (name.EndsWith(".jsp"))
		{
			name = name.Substring(0, name.Length - 4);
		}

		Dictionary<string, object> token = null;
		if (form.ContainsKey("token"))
		{
			token = Facebook.MiniJSON.Json.Deserialize(form["token"]) as Dictionary<string, object>;
		}
		if (token == null)
		{
			return Fail("InvalidToken", "token is missing or not JSON");
		}
		lock (sync)
		{
			return Answer(name, token);
		}
	}

	static string Answer(string name, Dictionary<string, object> token)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		if (name == "version")
		{
			data["version"] = Version;
			return Ok(data);
		}
		if (name == "access")
		{
			Player p = GetPlayer(Text(token, "fbid"));
			p.name = Text(token, "fbname");
			p.photo = Text(token, "fbphoto");
			string session = "session-" + (++counter) + "-" + Guid.NewGuid().ToString("N");
			sessions[session] = p.fbid;
			data["session_token"] = session;
			return Ok(data);
		}

		string sessionToken = Text(token, "session_token");
		if (!sessions.ContainsKey(sessionToken))
		{
			return Fail("InvalidSessionToken", "unknown session");
		}
		Player me = GetPlayer(sessions[sessionToken]);

		switch (name)
		{
		case "selectUserDataForMobile":
			data["profile"] = Profile(me);
			data["stages"] = me.scores.OrderBy(s => s.Key).Select(s => (object)new Dictionary<string, object> { { "stage", s.Key }, { "score", s.Value } }).ToList();
			data["messages"] = Mailbox(me.fbid);
			return Ok(data);
		case "selectFriends":
			List<object> friends = new List<object>();
			foreach (string id in Strings(token, "ffbids"))
			{
				if (!me.friends.Contains(id))
				{
					me.friends.Add(id);
				}
				if (players.ContainsKey(id))
				{
					friends.Add(FriendRow(me, players[id]));
				}
			}
			data["friends"] = friends;
			return Ok(data);
		case "updateStageScoreForMobile":
			List<long> stages = Numbers(token, "stages");
			List<long> scores = Numbers(token, "scores");
			for (int i = 0; i < stages.Count && i < scores.Count; i++)
			{
				int stage = (int)stages[i];
				if (!me.scores.ContainsKey(stage) || me.scores[stage] < scores[i])
				{
					me.scores[stage] = (int)scores[i];
				}
			}
			return Ok(data);
		case "updateStageProgressForMobile":
			me.clearstage = Number(token, "clearstage");
			me.stage = Math.Max(me.stage, me.clearstage);
			me.chapter = Number(token, "chapter");
			me.totalstar = Number(token, "totalstar");
			return Ok(data);
		case "selectStageScores":
			int wanted = Number(token, "stage");
			List<object> rows = new List<object>();
			foreach (string id in new string[] { me.fbid }.Concat(me.friends))
			{
				if (players.ContainsKey(id) && players[id].scores.ContainsKey(wanted))
				{
					rows.Add(new Dictionary<string, object> { { "fbid", id }, { "score", players[id].scores[wanted] } });
				}
			}
			data["stages"] = rows;
			return Ok(data);
		case "sendMail":
			int type;
			int.TryParse(Text(token, "message_type"), out type);
			List<string> targets = Strings(token, "target_fbids");
			List<object> sentTo = new List<object>();
			string lastId = string.Empty;
			foreach (string target in targets)
			{
				Mail mail = new Mail();
				mail.id = "mail-" + (++counter);
				mail.type = type;
				mail.sender = me.fbid;
				mail.chapter = Number(token, "chapter");
				mail.expiredAt = Now() + 7L * 24 * 3600 * 1000;
				if (!mailboxes.ContainsKey(target))
				{
					mailboxes[target] = new List<Mail>();
				}
				mailboxes[target].Add(mail);
				lastId = mail.id;
				if (type == 0)
				{
					me.lifeSent[target] = Now();
				}
				sentTo.Add(new Dictionary<string, object> { { "friendfbid", target }, { "lifesenddt", me.lifeSent.ContainsKey(target) ? me.lifeSent[target] : 0L } });
			}
			data["messageid"] = lastId;
			data["messagetype"] = type.ToString();
			data["targetfbid"] = targets;
			data["friends"] = sentTo;
			return Ok(data);
		case "selectMailBox":
			data["mailbox"] = Mailbox(me.fbid);
			return Ok(data);
		case "receiveMail":
		case "receiveMailForMobile":
			string messageId = Text(token, "message_id");
			List<Mail> box = mailboxes.ContainsKey(me.fbid) ? mailboxes[me.fbid] : new List<Mail>();
			Mail found = box.FirstOrDefault(m => m.id == messageId);
			if (found == null)
			{
				return Fail("MailNotFound", "no mail " + messageId);
			}
			box.Remove(found);
			return Ok(data);
		}
		return Fail("UnknownApi", name + " is not answered by this server");
	}

	static Player GetPlayer(string fbid)
	{
		if (!players.ContainsKey(fbid))
		{
			Player p = new Player();
			p.fbid = fbid;
			players[fbid] = p;
		}
		return players[fbid];
	}

	static Dictionary<string, object> Profile(Player p)
	{
		Dictionary<string, object> profile = new Dictionary<string, object>();
		profile["fbid"] = p.fbid;
		profile["fbname"] = p.name;
		profile["fbphoto"] = p.photo;
		profile["stage"] = p.stage;
		profile["clearstage"] = p.clearstage;
		profile["chapter"] = p.chapter;
		profile["star"] = p.totalstar;
		profile["coin"] = p.coin;
		profile["life"] = p.life;
		profile["liferecoverref"] = 0L;
		return profile;
	}

	static Dictionary<string, object> FriendRow(Player me, Player friend)
	{
		Dictionary<string, object> row = new Dictionary<string, object>();
		row["friendfbid"] = friend.fbid;
		row["friendstage"] = friend.clearstage;
		row["friendstar"] = friend.totalstar;
		row["lifesenddt"] = me.lifeSent.ContainsKey(friend.fbid) ? me.lifeSent[friend.fbid] : 0L;
		return row;
	}

	static List<object> Mailbox(string fbid)
	{
		List<object> list = new List<object>();
		if (!mailboxes.ContainsKey(fbid))
		{
			return list;
		}
		foreach (Mail mail in mailboxes[fbid])
		{
			Player sender = players.ContainsKey(mail.sender) ? players[mail.sender] : null;
			Dictionary<string, object> row = new Dictionary<string, object>();
			row["message_id"] = mail.id;
			row["message_type"] = mail.type;
			row["sender_fbid"] = mail.sender;
			row["sender_fbname"] = sender != null ? sender.name : string.Empty;
			row["sender_fbphoto"] = sender != null ? sender.photo : string.Empty;
			row["expiredAt"] = mail.expiredAt;
			row["metadata"] = Facebook.MiniJSON.Json.Serialize(new Dictionary<string, object> { { "chapter", mail.chapter } });
			list.Add(row);
		}
		return list;
	}

	static long Now()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}

	static string Ok(Dictionary<string, object> data)
	{
		data["time"] = Now();
		data["servertime"] = Now();
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["code"] = "OK";
		reply["success"] = true;
		reply["data"] = data;
		return Facebook.MiniJSON.Json.Serialize(reply);
	}

	static string Fail(string code, string message)
	{
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["code"] = code;
		reply["success"] = false;
		reply["message"] = message;
		return Facebook.MiniJSON.Json.Serialize(reply);
	}

	static string Text(Dictionary<string, object> token, string key)
	{
		return token.ContainsKey(key) && token[key] != null ? Convert.ToString(token[key], System.Globalization.CultureInfo.InvariantCulture) : string.Empty;
	}

	static int Number(Dictionary<string, object> token, string key)
	{
		return token.ContainsKey(key) ? Convert.ToInt32(token[key]) : 0;
	}

	static List<string> Strings(Dictionary<string, object> token, string key)
	{
		List<object> list = token.ContainsKey(key) ? token[key] as List<object> : null;
		return list == null ? new List<string>() : list.Select(o => Convert.ToString(o)).ToList();
	}

	static List<long> Numbers(Dictionary<string, object> token, string key)
	{
		List<object> list = token.ContainsKey(key) ? token[key] as List<object> : null;
		return list == null ? new List<long>() : list.Select(o => Convert.ToInt64(o)).ToList();
	}

	// Url-encoded or multipart form fields.
	static Dictionary<string, string> ParseForm(string contentType, string body)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		if (contentType != null && contentType.StartsWith("multipart/form-data"))
		{
			string boundary = "--" + contentType.Substring(contentType.IndexOf("boundary=") + 9).Trim('"');
			foreach (string part in body.Split(new string[] { boundary }, StringSplitOptions.None))
			{
				int headerEnd = part.IndexOf("\r\n\r\n");
				int nameAt = part.IndexOf(" name=");
				if (headerEnd < 0 || nameAt < 0 || nameAt > headerEnd)
				{
					continue;
				}
				string fieldName = part.Substring(nameAt + 6, headerEnd - nameAt - 6);
				fieldName = fieldName.Split(';', '\r')[0].Trim().Trim('"');
				string value = part.Substring(headerEnd + 4);
				if (value.EndsWith("\r\n"))
				{
					value = value.Substring(0, value.Length - 2);
				}
				form[fieldName] = value;
			}
			return form;
		}
		foreach (string pair in body.Split('&'))
		{
			int eq = pair.IndexOf('=');
			if (eq > 0)
			{
				form[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
		}
		return form;
	}
}
