// Stand-in for the game's servers (content bucket, remote configuration, localization, receipt validation): a small HTTP server on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

/// <summary>
/// A small HTTP server on a free loopback port, served from a background thread until Dispose
/// closes the listener: a GET is answered with a file from one folder, and a POST to receipt always
/// gets the same fixed expired-subscription answer, whatever receipt it carries. A real receipt
/// validator, unlike this stub, reads the receipt it is sent.
/// </summary>
public sealed class ContentServer : IDisposable
{
	/// <summary>The one expiry date the receipt answer gives: 2020-01-05 00:00 UTC, long past.</summary>
	const string ExpiredMs = "1578182400000";

	readonly string folder;
	HttpListener listener;

	public ContentServer(string folder) { this.folder = Path.GetFullPath(folder); }

	/// <summary>"http://127.0.0.1:PORT/", set by Start.</summary>
	public string BaseUrl { get; private set; }

	public void Start()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		BaseUrl = "http://127.0.0.1:" + port + "/";
		listener = new HttpListener();
		listener.Prefixes.Add(BaseUrl);
		listener.Start();
		var running = listener;
		new Thread(() => Serve(running)) { IsBackground = true, Name = "ContentServer" }.Start();
	}

	void Serve(HttpListener listener)
	{
		while (true)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
			try { Answer(context); }
			catch (Exception e) { Console.Error.WriteLine("ContentServer: " + e.Message); }
			finally { context.Response.Close(); }
		}
	}

	void Answer(HttpListenerContext context)
	{
		var request = context.Request;
		var path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
		if (request.HttpMethod == "POST" && path == "receipt") { Text(context, 200, Refusal(), "application/json"); return; }
		if (request.HttpMethod != "GET") { Text(context, 405, "method not allowed", "text/plain"); return; }
		if (path == "ping") { Text(context, 200, "ok", "text/plain"); return; }

		var file = Path.Combine(folder, path.Replace('/', Path.DirectorySeparatorChar));
		if (!File.Exists(file)) { Text(context, 404, "not found", "text/plain"); return; }
		var bytes = File.ReadAllBytes(file);

		// The game takes the JSON string "updated" (quotes included) as "your file is current".
		long known;
		if (path == "localization/hp_localization.json" && long.TryParse(request.QueryString["version"], out known))
		{
			using (var doc = JsonDocument.Parse(bytes))
			{
				JsonElement version;
				if (doc.RootElement.TryGetProperty("version", out version) && version.GetInt64() <= known) { Text(context, 200, "\"updated\"", "application/json"); return; }
			}
		}
		var type = file.EndsWith(".json") ? "application/json" : file.EndsWith(".html") ? "text/html" : "application/octet-stream";
		Send(context, 200, bytes, type);
	}

	/// <summary>Every receipt is refused: an expired subscription in the fields both platform checkers read
	/// (Android: expiryTimeMillis, current_date_ms; iOS: status 0, latest_receipt_info, pending_renewal_info).</summary>
	static string Refusal()
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		return "{\"status\":0,\"current_date_ms\":" + now + ",\"expiryTimeMillis\":\"" + ExpiredMs + "\"," +
			"\"latest_receipt_info\":[{\"product_id\":\"none\",\"transaction_id\":\"none\",\"purchase_date_ms\":\"" + ExpiredMs +
			"\",\"expires_date_ms\":\"" + ExpiredMs + "\"}]," +
			"\"pending_renewal_info\":[{\"auto_renew_status\":\"0\",\"expiration_intent\":\"1\"}]}";
	}

	static void Text(HttpListenerContext context, int status, string text, string type) { Send(context, status, Encoding.UTF8.GetBytes(text), type); }

	static void Send(HttpListenerContext context, int status, byte[] body, string type)
	{
		context.Response.StatusCode = status;
		context.Response.ContentType = type;
		context.Response.ContentLength64 = body.Length;
		context.Response.OutputStream.Write(body, 0, body.Length);
	}

	public void Dispose()
	{
		if (listener != null) listener.Close();
		listener = null;
	}
}
