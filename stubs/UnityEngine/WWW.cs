// Stand-in for the Unity 4 engine (UnityEngine): WWW as a real HTTP GET, or a POST of a WWWForm's fields. When the
// environment variable WWW_REDIRECT holds a base address (http://127.0.0.1:PORT), every request goes there with its path
// and query kept.
using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		public readonly string url;
		public bool isDone;
		public string error;
		public byte[] bytes = new byte[0];

		public WWW(string url) : this(url, null) { }

		/// <summary>
		/// Blocks until the whole response has been read and sets isDone before returning, whereas
		/// Unity's WWW returns at once and finishes the download over later frames.
		/// </summary>
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			try
			{
				using (HttpResponseMessage response = (form == null ? client.GetAsync(Address(url))
					: client.PostAsync(Address(url), new StringContent(form.fields.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded"))).GetAwaiter().GetResult())
				{
					bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (HttpRequestException e) when (e.InnerException is SocketException s)
			{
				error = s.SocketErrorCode == SocketError.HostNotFound || s.SocketErrorCode == SocketError.TryAgain ? "Couldn't resolve host" : "Couldn't connect to host";
			}
			catch (TaskCanceledException) { error = "Operation timed out"; }
			catch (Exception e) { error = e.Message; }
			isDone = true;
		}

		static string Address(string url)
		{
			if (!url.Contains("://")) url = "http://" + url;
			string redirect = Environment.GetEnvironmentVariable("WWW_REDIRECT");
			if (string.IsNullOrEmpty(redirect)) return url;
			int path = url.IndexOf('/', url.IndexOf("://") + 3);
			return redirect.TrimEnd('/') + (path < 0 ? "/" : url.Substring(path));
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }

		public string text { get { return error != null ? string.Empty : Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				return t.LoadImage(bytes) ? t : null;
			}
		}

		/// <summary>
		/// Does nothing here, whereas Unity's Dispose aborts a download still in progress.
		/// </summary>
		public void Dispose() { }
	}

	// the fields of a POST request, form-encoded
	public class WWWForm
	{
		internal readonly StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (fields.Length > 0) fields.Append('&');
			fields.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
		}
	}
}
