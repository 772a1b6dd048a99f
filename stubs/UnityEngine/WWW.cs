// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient in the background. URL host names
// are mapped to local addresses by the env var UNITY_WWW_HOSTS ("host=127.0.0.1:PORT,...", reached over plain HTTP on
// this machine, for http and https URLs alike); any other host that is
// not localhost/127.0.0.1 fails with "host not reachable" without a network call. While a request is under way,
// each frame waits for it in real time (up to the frame's duration), and quitting lets the requests under
// way finish, up to their timeout (EngineHost.Quit). Plain stand-in, no drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static readonly object s_Lock = new object();
		static int s_Pending;	// requests under way

		volatile bool m_Done;
		string m_Error;
		byte[] m_Bytes = new byte[0];

		public WWW(string url) { Start(url, null); }
		public WWW(string url, WWWForm form) { Start(url, form); }

		public bool isDone { get { return m_Done; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }

		void Start(string url, WWWForm form)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) { Fail("malformed URL"); return; }
			string originalHost = uri.Host;
			string mapped = MappedHost(uri.Host);
			if (mapped == null && uri.Host != "localhost" && uri.Host != "127.0.0.1") { Fail("host not reachable"); return; }
			if (mapped != null) uri = new Uri("http://" + mapped + uri.PathAndQuery);

			HttpRequestMessage req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri);
			if (mapped != null) req.Headers.Host = originalHost;
			if (form != null) {
				ByteArrayContent body = new ByteArrayContent(form.data);
				body.Headers.ContentType = MediaTypeHeaderValue.Parse((string)form.headers["Content-Type"]);
				req.Content = body;
			}
			lock (s_Lock) s_Pending++;
			Task.Run(async () => {
				try {
					using (HttpResponseMessage res = await s_Client.SendAsync(req)) {
						m_Bytes = await res.Content.ReadAsByteArrayAsync();
						if ((int)res.StatusCode >= 400) m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				}
				catch (Exception e) {
					m_Error = e.Message;
				}
				m_Done = true;
				lock (s_Lock) {
					s_Pending--;
					Monitor.PulseAll(s_Lock);
				}
			});
		}

		// While a request is under way: waits that many real seconds, or less if one finishes.
		internal static void Internal_Await(float seconds)
		{
			lock (s_Lock) if (s_Pending > 0) Monitor.Wait(s_Lock, TimeSpan.FromSeconds(seconds));
		}

		// Until every request under way has its reply or its timeout.
		internal static void Internal_AwaitAll()
		{
			lock (s_Lock) while (s_Pending > 0) Monitor.Wait(s_Lock);
		}

		void Fail(string message)
		{
			m_Error = message;
			m_Done = true;
		}

		static string MappedHost(string host)
		{
			string env = Environment.GetEnvironmentVariable("UNITY_WWW_HOSTS");
			if (string.IsNullOrEmpty(env)) return null;
			foreach (string pair in env.Split(',')) {
				int eq = pair.IndexOf('=');
				if (eq > 0 && string.Equals(pair.Substring(0, eq).Trim(), host, StringComparison.OrdinalIgnoreCase))
					return pair.Substring(eq + 1).Trim();
			}
			return null;
		}
	}

	public sealed class WWWForm
	{
		readonly List<string> m_Names = new List<string>();
		readonly List<byte[]> m_Values = new List<byte[]>();
		readonly List<bool> m_Binary = new List<bool>();
		readonly string m_Boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);

		public WWWForm() { }

		public void AddField(string fieldName, string value) { Add(fieldName, Encoding.UTF8.GetBytes(value ?? ""), false); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { Add(fieldName, contents, true); }

		void Add(string name, byte[] value, bool binary)
		{
			m_Names.Add(name);
			m_Values.Add(value);
			m_Binary.Add(binary);
		}

		bool Multipart { get { return m_Binary.Contains(true); } }

		public Hashtable headers {
			get {
				Hashtable h = new Hashtable();
				h["Content-Type"] = Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		internal byte[] data {
			get {
				MemoryStream ms = new MemoryStream();
				if (!Multipart) {
					for (int i = 0; i < m_Names.Count; i++) {
						string part = (i > 0 ? "&" : "") + Uri.EscapeDataString(m_Names[i]) + "=" + Uri.EscapeDataString(Encoding.UTF8.GetString(m_Values[i]));
						byte[] b = Encoding.UTF8.GetBytes(part);
						ms.Write(b, 0, b.Length);
					}
					return ms.ToArray();
				}
				for (int i = 0; i < m_Names.Count; i++) {
					string head = "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + m_Names[i] + "\"";
					if (m_Binary[i]) head += "; filename=\"file.dat\"\r\nContent-Type: application/octet-stream";
					else head += "\r\nContent-Type: text/plain; charset=utf-8";
					head += "\r\n\r\n";
					byte[] hb = Encoding.UTF8.GetBytes(head);
					ms.Write(hb, 0, hb.Length);
					ms.Write(m_Values[i], 0, m_Values[i].Length);
					ms.Write(new byte[] { 13, 10 }, 0, 2);
				}
				byte[] end = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
				ms.Write(end, 0, end.Length);
				return ms.ToArray();
			}
		}
	}
}
