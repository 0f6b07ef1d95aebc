// Part of the game-server stand-in: the HTTP side. Listens on 127.0.0.1 only, takes the client's
// POSTs one at a time (/checkServerConfig, /chess/getInfo, ...), hands each form to its request in
// Api and writes the reply in the envelope the client parses (data.cs ConnectionData). Tests start
// it in-process with GameServer.Start and stop it with Dispose.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace NomadsServer
{
	public sealed class GameServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly Thread thread;
		readonly Api api;

		/// <summary>The address to give the client (EngineSettings.ServerAddress, NOMADS_SERVER), e.g. "http://127.0.0.1:5080/".</summary>
		public string BaseAddress { get; private set; }
		public int Port { get; private set; }

		/// <summary>seed.json beside the program.</summary>
		public static string DefaultSeedFile {
			get { return Seed.DefaultSeedFile; }
		}

		/// <summary>Starts on the port (0: a free one) with the default seed.</summary>
		public static GameServer Start(int port) {
			return Start(port, DefaultSeedFile);
		}

		/// <summary>Starts on the port (0: a free one) with the given seed file; the chessman
		/// dictionary is always chessmen.json beside the program.</summary>
		public static GameServer Start(int port, string seedFile) {
			return new GameServer(port == 0 ? FreePort() : port, Seed.Load(seedFile));
		}

		GameServer(int port, Seed seed) {
			api = new Api(seed);
			Port = port;
			BaseAddress = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(BaseAddress);
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "Game server stand-in" };
			thread.Start();
		}

		static int FreePort() {
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Serve() {
			while (true) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				} catch (Exception) {
					return; // stopped
				}
				try {
					Answer(context);
				} catch (Exception e) {
					Console.Error.WriteLine("[GameServer] " + e);
					context.Response.Abort();
				}
			}
		}

		void Answer(HttpListenerContext context) {
			HttpListenerRequest request = context.Request;
			HttpListenerResponse response = context.Response;
			Func<Form, object> handler;
			if (!api.Routes.TryGetValue(request.Url.AbsolutePath.TrimStart('/'), out handler)) {
				response.StatusCode = 404;
				response.Close();
				return;
			}
			if (request.HttpMethod != "POST") {
				response.StatusCode = 405;
				response.Close();
				return;
			}

			string body;
			using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			Envelope envelope = new Envelope();
			try {
				envelope.result = handler(new Form(body));
			} catch (ApiError e) {
				envelope.errorCode = (int)e.ErrorCode;
				envelope.code = e.Code;
				envelope.errorMessage = e.Message;
			} catch (Exception e) {
				// A fault of the server (or of its seed): the client sees a connection error.
				Console.Error.WriteLine("[GameServer] /" + request.Url.AbsolutePath.TrimStart('/') + ": " + e);
				response.StatusCode = 500;
				response.Close();
				return;
			}

			byte[] bytes = Encoding.UTF8.GetBytes(Json.Write(envelope));
			response.StatusCode = 200;
			response.ContentType = "application/json; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
			response.Close();
		}

		public void Dispose() {
			listener.Close();
			thread.Join();
		}
	}
}
