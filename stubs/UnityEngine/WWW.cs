// Engine stand-in (UnityEngine.WWW, WWWForm): real HTTP through HttpClient, completed in the background;
// coroutines that yield it wait until isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data { get { return Encoding.UTF8.GetBytes(new FormUrlEncodedContent(fields).ReadAsStringAsync().Result); } }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		static int pending;

		// How many requests are still on their way (the host may wait for them between steps).
		public static int pendingRequests { get { return Volatile.Read(ref pending); } }

		readonly Task task;
		volatile bool done;
		byte[] data = new byte[0];
		string errorText;

		public string url { get; private set; }

		public WWW(string url) : this(url, (WWWForm)null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			Interlocked.Increment(ref pending);
			task = Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage response = form == null
						? await client.GetAsync(url)
						: await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
						errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e)
				{
					errorText = e.InnerException != null ? e.InnerException.Message : e.Message;
				}
				finally
				{
					done = true;
					Interlocked.Decrement(ref pending);
				}
			});
		}

		public bool isDone { get { return done; } }

		public float progress { get { return done ? 1f : 0f; } }

		public override bool keepWaiting { get { return !done; } }

		public string error { get { return done ? errorText : null; } }

		public byte[] bytes { get { return done ? data : new byte[0]; } }

		public string text { get { return done ? Encoding.UTF8.GetString(data) : ""; } }

		public Texture2D texture { get { return new Texture2D(2, 2); } }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }

		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }

		public void Dispose() { }
	}
}
