// Stand-in for the Unity 4 engine (UnityEngine): WWW and WWWForm. Real requests: file:// is read
// from disk, http(s) goes through one shared HttpClient that keeps the server's cookies, and a
// relative address is resolved against the page address (Application.absoluteURL) as a browser does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly StringBuilder body = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
		}

		// application/x-www-form-urlencoded
		public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
	}

	// The request starts in the constructor and runs in the background; isDone turns true when it
	// ends (yield return www waits for that).
	public class WWW : IPendingOperation, IDisposable
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), UseCookies = true });

		/// <summary>Requests still running (the host paces its frames to real time while there are any).</summary>
		public static int pending;

		volatile bool done;
		byte[] bytes = new byte[0];
		AssetBundle bundle;

		public string url { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : 0f; } }

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			if (AssetBundle.IsRegistered(url)) { done = true; return; }
			byte[] post = form == null ? null : form.data;
			System.Threading.Interlocked.Increment(ref pending);
			Task.Run(() => Fetch(post));
		}

		async Task Fetch(byte[] post)
		{
			try {
				Uri uri = Regex.IsMatch(url, "^[A-Za-z][A-Za-z0-9+.-]*:") ? new Uri(url) : new Uri(new Uri(Application.absoluteURL), url);
				if (uri.Scheme == "file") {
					if (File.Exists(uri.LocalPath)) { bytes = File.ReadAllBytes(uri.LocalPath); }
					else { error = "Couldn't open file " + uri.LocalPath; }
				} else if (uri.Scheme == "http" || uri.Scheme == "https") {
					HttpResponseMessage response;
					if (post == null) {
						response = await client.GetAsync(uri);
					} else {
						var content = new ByteArrayContent(post);
						content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/x-www-form-urlencoded");
						response = await client.PostAsync(uri, content);
					}
					bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) { error = (int)response.StatusCode + " " + response.ReasonPhrase; }
				} else {
					error = "Unsupported protocol " + uri.Scheme;
				}
			} catch (Exception e) {
				error = e.Message;
			}
			done = true;
			System.Threading.Interlocked.Decrement(ref pending);
		}

		// The body as UTF-8 (a byte order mark is dropped).
		public string text {
			get { return new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd(); }
		}

		// The bundle the host registered for this address.
		public AssetBundle assetBundle {
			get {
				if (bundle == null) { bundle = AssetBundle.Open(url); }
				return bundle;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }

		// Releases the downloaded data; what was taken from it (a texture, the bundle) stays.
		public void Dispose() { bytes = new byte[0]; bundle = null; }

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}
}
