// Stand-in for the game's store (cloud save) server (GUIMainMenu.baseUrl) and metrics server (StateMgr.baseUrl):
// one plain HTTP/1.1 server on 127.0.0.1 only that answers the actions the scripts send, from what it holds.
//   register        -> makes a pin for the name (kept in registrations.txt), "mails" it (printed and added to mail.txt), "OK"
//   POST form       -> upload: fields name, key, deviceGen, pin and the files world and player; kept as <name>.world/.player
//   retrievePlayer, retrieveWorld -> the stored file, or "Error" (unknown name, wrong pin, nothing stored)
//   verify          -> "OK" when sizePlayer and sizeWorld are the sizes of the stored files, else "Error"
//   log             -> adds key and event to metrics.log, "OK"
// Usage: StoreServer [port (8765)] [data folder (./store-data)]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Runs one loop that serves a single loopback connection at a time. Each request is read as header
/// bytes up to the blank line, then exactly Content-Length body bytes, after answering an Expect:
/// 100-continue. Query pairs go into one field table, followed by multipart parts or a url-encoded
/// body, so a later key overwrites an earlier one. A POST with no action field counts as an upload.
/// Answer keys each account by the escaped name and checks the pin against the table read from
/// registrations.txt at start. An unknown action returns null, which Serve sends as a 404, and a
/// failed request is printed while the loop goes on.
/// </summary>
static class Program
{
	static string folder;
	static readonly Dictionary<string, string> pins = new Dictionary<string, string>();

	static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
		folder = Path.GetFullPath(args.Length > 1 ? args[1] : "store-data");
		Directory.CreateDirectory(folder);
		string registrations = Path.Combine(folder, "registrations.txt");
		if (File.Exists(registrations)) {
			foreach (string line in File.ReadAllLines(registrations)) {
				string[] p = line.Split('\t');
				if (p.Length == 2) pins[p[0]] = p[1];
			}
		}
		TcpListener listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Console.WriteLine("store and metrics server on 127.0.0.1:" + port + ", data in " + folder);
		while (true) {
			using (TcpClient client = listener.AcceptTcpClient()) {
				client.ReceiveTimeout = 10000;
				try {
					Serve(client.GetStream());
				}
				catch (Exception e) {
					Console.WriteLine("request failed: " + e.Message);
				}
			}
		}
	}

	static void Serve(NetworkStream stream)
	{
		BufferedStream input = new BufferedStream(stream);
		MemoryStream head = new MemoryStream();
		while (!head.ToArray().AsSpan().EndsWith("\r\n\r\n"u8)) {
			int b = input.ReadByte();
			if (b < 0) return;
			head.WriteByte((byte)b);
		}
		string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split("\r\n");
		string[] request = lines[0].Split(' ');
		Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		for (int i = 1; i < lines.Length; i++) {
			int colon = lines[i].IndexOf(':');
			if (colon > 0) headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
		}
		string value;
		if (headers.TryGetValue("Expect", out value) && value.ToLower() == "100-continue") stream.Write("HTTP/1.1 100 Continue\r\n\r\n"u8);
		byte[] body = new byte[headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0];
		input.ReadExactly(body);

		// the fields of the query and of a posted form
		Dictionary<string, byte[]> fields = new Dictionary<string, byte[]>();
		string target = request[1];
		int q = target.IndexOf('?');
		if (q >= 0) ParseUrlEncoded(target.Substring(q + 1), fields);
		string contentType = headers.TryGetValue("Content-Type", out value) ? value : "";
		if (contentType.StartsWith("multipart/form-data")) ParseMultipart(body, contentType, fields);
		else if (body.Length > 0) ParseUrlEncoded(Encoding.UTF8.GetString(body), fields);
		string action = Text(fields, "action");
		if (action == "" && request[0] == "POST") action = "upload";

		byte[] answer = Answer(action, fields);
		Console.WriteLine(request[0] + " " + target + (body.Length > 0 ? " (" + body.Length + " bytes)" : "") + " -> " + (answer == null ? "404" : answer.Length < 40 ? Encoding.UTF8.GetString(answer) : answer.Length + " bytes"));
		string status = answer == null ? "404 Not Found" : "200 OK";
		if (answer == null) answer = Encoding.UTF8.GetBytes("Unknown action");
		stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n"));
		stream.Write(answer);
	}

	static byte[] Answer(string action, Dictionary<string, byte[]> fields)
	{
		// the game writes the '@' of the name as %40 itself, also in the posted form
		string name = Uri.UnescapeDataString(Text(fields, "name"));
		string id = Uri.EscapeDataString(name);
		string pin;
		bool known = pins.TryGetValue(id, out pin) && pin == Text(fields, "pin");
		switch (action) {
		case "register":
			if (!pins.TryGetValue(id, out pin)) {
				pin = Random.Shared.Next(1000, 10000).ToString();
				pins[id] = pin;
				File.AppendAllText(Path.Combine(folder, "registrations.txt"), id + "\t" + pin + "\n");
			}
			string mail = "To: " + name + "\tYour pin is " + pin;
			Console.WriteLine("mail " + mail);
			File.AppendAllText(Path.Combine(folder, "mail.txt"), mail + "\n");
			return Encoding.UTF8.GetBytes("OK");
		case "upload":
			if (!known) return Encoding.UTF8.GetBytes("Unknown email or pin");
			if (!fields.ContainsKey("world") && !fields.ContainsKey("player")) return Encoding.UTF8.GetBytes("No save files");
			foreach (string part in new string[] { "world", "player" }) {
				if (fields.ContainsKey(part)) File.WriteAllBytes(StoredFile(id, part), fields[part]);
			}
			File.WriteAllText(StoredFile(id, "deviceGen"), Text(fields, "deviceGen"));
			return Encoding.UTF8.GetBytes("OK");
		case "retrievePlayer":
		case "retrieveWorld":
			string path = StoredFile(id, action == "retrievePlayer" ? "player" : "world");
			return known && File.Exists(path) ? File.ReadAllBytes(path) : Encoding.UTF8.GetBytes("Error");
		case "verify":
			bool same = known && Size(id, "player") == Text(fields, "sizePlayer") && Size(id, "world") == Text(fields, "sizeWorld");
			return Encoding.UTF8.GetBytes(same ? "OK" : "Error");
		case "log":
			File.AppendAllText(Path.Combine(folder, "metrics.log"), DateTime.Now.ToString("s") + "\tkey=" + Text(fields, "key") + "\tevent=" + Text(fields, "event") + "\n");
			return Encoding.UTF8.GetBytes("OK");
		}
		return null;
	}

	static string StoredFile(string id, string part)
	{
		return Path.Combine(folder, id + "." + part);
	}

	static string Size(string id, string part)
	{
		string path = StoredFile(id, part);
		return File.Exists(path) ? new FileInfo(path).Length.ToString() : "";
	}

	static string Text(Dictionary<string, byte[]> fields, string key)
	{
		byte[] v;
		return fields.TryGetValue(key, out v) ? Encoding.UTF8.GetString(v) : "";
	}

	static void ParseUrlEncoded(string s, Dictionary<string, byte[]> fields)
	{
		foreach (string pair in s.Split('&')) {
			int eq = pair.IndexOf('=');
			if (eq > 0) fields[Uri.UnescapeDataString(pair.Substring(0, eq))] = Encoding.UTF8.GetBytes(Uri.UnescapeDataString(pair.Substring(eq + 1)));
		}
	}

	static void ParseMultipart(byte[] body, string contentType, Dictionary<string, byte[]> fields)
	{
		string boundary = contentType.Substring(contentType.IndexOf("boundary=") + 9).Split(';')[0].Trim().Trim('"');
		byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
		int start = body.AsSpan().IndexOf(delimiter);
		while (start >= 0) {
			int partStart = start + delimiter.Length + 2;
			int next = partStart < body.Length ? body.AsSpan(partStart).IndexOf(delimiter) : -1;
			if (next < 0) break;
			next += partStart;
			int headEnd = partStart + body.AsSpan(partStart).IndexOf("\r\n\r\n"u8);
			Match m = Regex.Match(Encoding.UTF8.GetString(body, partStart, headEnd - partStart), ";\\s*name=\"([^\"]*)\"");
			fields[m.Groups[1].Value] = body[(headEnd + 4)..(next - 2)];
			start = next;
		}
	}
}
