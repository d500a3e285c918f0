// Engine stand-in (UnityEngine.WWW, WWWForm): real HTTP through HttpClient, completed in the background;
// coroutines that yield it wait until it is done.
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
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		static int pending;

		// How many requests are still on their way (the host may wait for them between steps).
		public static int pendingRequests { get { return Volatile.Read(ref pending); } }

		volatile bool done;
		byte[] data = new byte[0];
		string errorText;

		public WWW(string url) : this(url, (WWWForm)null) { }

		public WWW(string url, WWWForm form)
		{
			Interlocked.Increment(ref pending);
			Task.Run(async () =>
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

		public override bool keepWaiting { get { return !done; } }

		public string error { get { return done ? errorText : null; } }

		public byte[] bytes { get { return done ? data : new byte[0]; } }

		public string text { get { return done ? Encoding.UTF8.GetString(data) : ""; } }

		/// <summary>
		/// This stub returns a blank 2 x 2 texture whatever was downloaded, unlike Unity, which
		/// decodes the downloaded image into the texture.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(2, 2); } }

		/// <summary>
		/// This stub does nothing here, unlike Unity, whose Dispose aborts a request still running.
		/// </summary>
		public void Dispose() { }
	}
}
