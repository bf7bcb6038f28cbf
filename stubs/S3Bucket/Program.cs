// Stands in for the game's S3 bucket server: path-style GET/HEAD /<bucket>/<key> for the files of a folder, plus a generated "server-time" object.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

public static class Program
{
	static string _root;
	static string _bucket = "game-data";

	// Usage: S3Bucket [--port 9130] [--dir <folder>] [--bucket game-data]
	public static async Task Main(string[] args)
	{
		int port = 9130;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--port") port = int.Parse(args[i + 1]);
			else if (args[i] == "--dir") _root = args[i + 1];
			else if (args[i] == "--bucket") _bucket = args[i + 1];
		}
		_root = Path.GetFullPath(_root ?? FindDefaultFolder());

		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("S3Bucket: serving bucket '" + _bucket + "' from " + _root + " on http://127.0.0.1:" + port + "/");
		while (true)
		{
			HttpListenerContext context = await listener.GetContextAsync();
			_ = Task.Run(() => Handle(context));
		}
	}

	// The game's own data folder (src/Resources/Data), found upward from this program's folder or the working folder.
	static string FindDefaultFolder()
	{
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string candidate = Path.Combine(dir.FullName, "src", "Resources", "Data");
				if (Directory.Exists(candidate)) return candidate;
			}
		}
		return Directory.GetCurrentDirectory();
	}

	static void Handle(HttpListenerContext context)
	{
		HttpListenerRequest request = context.Request;
		HttpListenerResponse response = context.Response;
		string path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
		int slash = path.IndexOf('/');
		string bucket = slash < 0 ? path : path.Substring(0, slash);
		string key = slash < 0 ? string.Empty : path.Substring(slash + 1);
		response.Headers["x-amz-request-id"] = Guid.NewGuid().ToString("N");

		try
		{
			// Every method but GET and HEAD gets 405 here, where S3 also accepts PUT, POST and
			// DELETE from authorized callers.
			if (request.HttpMethod != "GET" && request.HttpMethod != "HEAD")
			{
				Error(request, response, 405, "MethodNotAllowed", "Only GET and HEAD are served.", key);
			}
			else if (bucket != _bucket)
			{
				Error(request, response, 404, "NoSuchBucket", "The specified bucket does not exist.", key);
			}
			else
			{
				byte[] body = null;
				DateTime modified = DateTime.UtcNow;
				string file = Path.GetFullPath(Path.Combine(_root, key));
				if (key == "server-time")
				{
					body = Encoding.ASCII.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
				}
				else if (key.Length > 0 && file.StartsWith(_root + Path.DirectorySeparatorChar) && File.Exists(file))
				{
					body = File.ReadAllBytes(file);
					modified = File.GetLastWriteTimeUtc(file);
				}

				if (body == null)
				{
					Error(request, response, 404, "NoSuchKey", "The specified key does not exist.", key);
				}
				else
				{
					response.StatusCode = 200;
					response.ContentType = key.EndsWith(".json") ? "application/json" : key == "server-time" ? "text/plain" : "application/octet-stream";
					response.ContentLength64 = body.Length;
					response.Headers["ETag"] = "\"" + Convert.ToHexString(MD5.HashData(body)).ToLowerInvariant() + "\"";
					response.Headers["Last-Modified"] = modified.ToString("R");
					// Range headers are never read, so a GET always answers 200 with the whole
					// object; S3, which advertises the same header, answers a byte-range request
					// with 206 and just that range.
					response.Headers["Accept-Ranges"] = "bytes";
					if (request.HttpMethod == "GET") response.OutputStream.Write(body, 0, body.Length);
				}
			}
			Console.WriteLine(request.HttpMethod + " /" + path + " -> " + response.StatusCode);
		}
		catch (Exception e)
		{
			Console.WriteLine(request.HttpMethod + " /" + path + " failed: " + e.Message);
		}
		finally
		{
			response.Close();
		}
	}

	static void Error(HttpListenerRequest request, HttpListenerResponse response, int status, string code, string message, string key)
	{
		byte[] body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Error><Code>" + code + "</Code><Message>" + message
			+ "</Message><Key>" + System.Security.SecurityElement.Escape(key) + "</Key><RequestId>" + response.Headers["x-amz-request-id"] + "</RequestId></Error>");
		response.StatusCode = status;
		response.ContentType = "application/xml";
		response.ContentLength64 = body.Length;
		if (request.HttpMethod == "GET") response.OutputStream.Write(body, 0, body.Length);
	}
}
