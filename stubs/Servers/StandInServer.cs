// Stand-in for the game's servers (remote config, bundle host, cross-promo, push, segment server): one Kestrel
// server on 127.0.0.1 serves the plain files of hosts/<host>/<path>, picked by the request's Host, and answers
// every POST with 200, keeping its host and path in Posts. The engine stand-in's WWW_HOST_MAP setting sends the game's hosts here.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Servers
{
	public sealed class StandInServer : IAsyncDisposable
	{
		readonly WebApplication _app;

		public int Port { get; private set; }

		public string HostMap { get; private set; }

		public static readonly System.Collections.Concurrent.ConcurrentQueue<string> Posts = new System.Collections.Concurrent.ConcurrentQueue<string>();

		StandInServer(WebApplication app, int port, string hostMap)
		{
			_app = app;
			Port = port;
			HostMap = hostMap;
		}

		public static string DefaultRoot
		{
			get
			{
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				{
					for (DirectoryInfo folder = new DirectoryInfo(start); folder != null; folder = folder.Parent)
					{
						string hosts = Path.Combine(folder.FullName, "stubs", "Servers", "hosts");
						if (Directory.Exists(hosts))
						{
							return hosts;
						}
					}
				}
				return null;
			}
		}

		public static async Task<StandInServer> StartAsync(string root, int port)
		{
			WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));
			WebApplication app = builder.Build();
			app.Run(context => Answer(context, root));
			await app.StartAsync();
			int bound = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First()).Port;
			string hostMap = string.Join(",", Directory.GetDirectories(root).Select(host => Path.GetFileName(host) + "=127.0.0.1:" + bound));
			return new StandInServer(app, bound, hostMap);
		}

		static async Task Answer(HttpContext context, string root)
		{
			if (HttpMethods.IsPost(context.Request.Method))
			{
				Posts.Enqueue(context.Request.Host.Host + context.Request.Path.Value);
				context.Response.StatusCode = 200;
				return;
			}
			string host = context.Request.Host.Host;
			string path = Path.GetFullPath(Path.Combine(root, host, context.Request.Path.Value.TrimStart('/')));
			if (!path.StartsWith(Path.GetFullPath(root) + Path.DirectorySeparatorChar) || !File.Exists(path))
			{
				context.Response.StatusCode = 404;
				return;
			}
			await context.Response.SendFileAsync(path);
		}

		public ValueTask DisposeAsync()
		{
			return _app.DisposeAsync();
		}

		public static async Task<int> Main(string[] args)
		{
			int port = 8080;
			string root = DefaultRoot;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port")
				{
					port = int.Parse(args[i + 1]);
				}
				else if (args[i] == "--root")
				{
					root = args[i + 1];
				}
			}
			if (root == null)
			{
				Console.Error.WriteLine("no stubs/Servers/hosts folder found; give --root PATH");
				return 2;
			}
			await using (StandInServer server = await StartAsync(root, port))
			{
				Console.WriteLine("Serving " + root + " on 127.0.0.1:" + server.Port);
				Console.WriteLine("WWW_HOST_MAP=" + server.HostMap);
				await server._app.WaitForShutdownAsync();
			}
			return 0;
		}
	}
}
