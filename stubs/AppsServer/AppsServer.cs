// Stand-in for the maker's apps server, which can't be had here: on 127.0.0.1 at the port given, it
// answers the apps request with a JSON array of the apps whose icons lie in icons/ (blank placeholders),
// and serves those icons. It prints each request it serves.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading;

public static class AppsServer
{
	static readonly string icons = Path.Combine(AppContext.BaseDirectory, "icons");

	public static void Main(string[] args)
	{
		Start(int.Parse(args[0]));
		Thread.Sleep(Timeout.Infinite);
	}

	public static HttpListener Start(int port)
	{
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(() =>
		{
			while (listener.IsListening)
				try { Serve(listener.GetContext()); }
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) { }
		}) { IsBackground = true }.Start();
		return listener;
	}

	static void Serve(HttpListenerContext context)
	{
		string path = context.Request.Url.AbsolutePath;
		Console.WriteLine("apps server: " + context.Request.HttpMethod + " " + path);
		string icon = Path.Combine(icons, Path.GetFileName(path));
		if (path.StartsWith("/icons/") && File.Exists(icon))
			context.Response.OutputStream.Write(File.ReadAllBytes(icon));
		else if (path.StartsWith("/icons/"))
			context.Response.StatusCode = 404;
		else
			context.Response.OutputStream.Write(JsonSerializer.SerializeToUtf8Bytes(
				Directory.GetFiles(icons, "*.png").Order().Select(file => new
				{
					appid = Path.GetFileNameWithoutExtension(file),
					imgurl = "http://" + context.Request.Url.Authority + "/icons/" + Path.GetFileName(file)
				})));
		context.Response.Close();
	}
}
