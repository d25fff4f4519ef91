// Stand-in for the game's server: an HttpListener on http://+:PORT/ that the game reaches as its
// HTTP proxy (requests arrive with the game's own absolute URLs, any host). It dispatches
// api.php?t=<command> to the command of that name (Commands*.cs), takes SendLog reports, answers
// the ad server and serves the files the game downloads (Data.cs).
// Usage: dotnet run --project stubs/GameServer -- PORT [--update-version N]
using System.Collections.Specialized;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Web;

namespace GameServer
{
	public class Server
	{
		public GameState State { get; } = new GameState();
		HttpListener listener;
		static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		public static void Main(string[] args)
		{
			var server = Start(int.Parse(args[0]));
			int at = Array.IndexOf(args, "--update-version");
			if (at > 0) server.State.UpdateVersion = int.Parse(args[at + 1]);
			Console.WriteLine("Game server stand-in listening on port " + args[0]);
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>Starts listening on http://+:port/ and returns at once; requests are answered on pool threads.</summary>
		public static Server Start(int port)
		{
			var server = new Server { listener = new HttpListener() };
			server.listener.Prefixes.Add("http://+:" + port + "/");
			server.listener.Start();
			Task.Run(server.Loop);
			return server;
		}

		public void Stop() => listener.Close();

		async Task Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
				_ = Task.Run(() => Answer(ctx));
			}
		}

		void Answer(HttpListenerContext ctx)
		{
			int status = 200;
			string type = "application/json";
			byte[] body;
			try
			{
				var req = new Request(ctx.Request);
				string path = ctx.Request.Url.AbsolutePath;
				if (path.EndsWith("exception.php"))
				{
					lock (State.Lock) State.Logs.Add(req["log"]);
					Console.WriteLine("SendLog from user " + req["user_id"] + ": " + req["log"]);
					body = Encoding.UTF8.GetBytes("{\"status\":\"ok\"}");
				}
				else if (path.EndsWith("api.php"))
				{
					JsonNode reply;
					try { reply = Run(req); }
					catch (Refusal r) { status = r.Status; reply = new JsonObject { ["status"] = "error", ["message"] = r.Message }; }
					body = Encoding.UTF8.GetBytes(reply.ToJsonString(Json));
				}
				else
				{
					body = State.Unserved.Contains(Path.GetFileName(path)) ? null : Data.File(path);
					type = path.EndsWith(".png") || path.EndsWith(".jpg") ? "image/png" : path.EndsWith(".xml") ? "text/xml" : "text/plain";
					if (body == null) { status = 404; body = new byte[0]; }
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				status = 500;
				body = Encoding.UTF8.GetBytes(new JsonObject { ["status"] = "error", ["message"] = ex.Message }.ToJsonString());
			}
			try
			{
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = type;
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body);
				ctx.Response.Close();
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Calls the command named by t (a public static method of Commands taking a Call). When the
		/// caller's money, feathers or experience changed, the answer carries them as "events",
		/// which the client applies with DataManager.HandleEvents.
		/// </summary>
		JsonNode Run(Request req)
		{
			string t = req["t"] ?? "";
			var method = typeof(Commands).GetMethod(t, BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
			if (method == null) throw new Refusal(404, "unknown command " + t);
			lock (State.Lock)
			{
				var call = new Call { S = State, R = req, U = State.UserById(req["user_id"]) };
				var had = call.U;
				var before = had == null ? default : (had.Money, had.Feather, had.Exp);
				JsonNode reply;
				try { reply = (JsonNode)method.Invoke(null, new object[] { call }); }
				catch (TargetInvocationException e) when (e.InnerException != null) { throw e.InnerException; }
				if (call.U != null) call.U.LastOnline = State.Now;
				if (reply is JsonObject o && had != null && !call.NoEvents && (had.Money, had.Feather, had.Exp) != before)
					o["events"] = new JsonObject { ["money"] = had.Money, ["feather"] = had.Feather, ["experience"] = had.Exp };
				return reply;
			}
		}
	}

	/// <summary>A command's parameters: the query, then the form-encoded body.</summary>
	public class Request
	{
		readonly NameValueCollection query, form;

		public Request(HttpListenerRequest r)
		{
			query = HttpUtility.ParseQueryString(r.Url.Query);
			string body = r.HasEntityBody ? new StreamReader(r.InputStream, Encoding.UTF8).ReadToEnd() : "";
			form = HttpUtility.ParseQueryString(body);
		}

		public string this[string name] => query[name] ?? form[name];
		public int Int(string name, int def = 0) => int.TryParse(this[name], out int v) ? v : def;
		public bool Bool(string name) => this[name] == "1" || this[name] == "true";
		public JsonNode Json(string name) => string.IsNullOrEmpty(this[name]) ? null : JsonNode.Parse(this[name]);
	}

	/// <summary>A refused command: answered with this HTTP status, which the client reports to onError.</summary>
	public class Refusal : Exception
	{
		public int Status;
		public Refusal(int status, string message) : base(message) { Status = status; }
	}

	/// <summary>One command call: the state, the request and the calling user (by user_id).</summary>
	public class Call
	{
		public GameState S;
		public Request R;
		public User U;
		/// <summary>Set by a command whose charge the client takes off its own balance (BuyTheme, by ACTION_BUY_THEME): its answer carries no events.</summary>
		public bool NoEvents;

		public string this[string name] => R[name];
		public long Now => S.Now;

		/// <summary>The calling user; a command that needs one refuses without it.</summary>
		public User Me => U ?? throw new Refusal(403, "unknown user");

		/// <summary>Charges coins or feathers, refusing (402) when the user has too few.</summary>
		public void Charge(int coins, int feathers)
		{
			if (Me.Money < coins || Me.Feather < feathers) throw new Refusal(402, "not enough " + (Me.Money < coins ? "coins" : "feathers"));
			Me.Money -= coins;
			Me.Feather -= feathers;
		}

		/// <summary>Adds experience and raises the level by config.leveling (experience >= leveling[level]).</summary>
		public void AddExp(long exp)
		{
			Me.Exp += exp;
			while (Me.Level < Data.MaxLevel && Me.Exp >= Data.Leveling(Me.Level)) Me.Level++;
		}

		/// <summary>The cage a command acts on: userCageId if it is the caller's, else the caller's first cage.</summary>
		public Cage MyCage(string id = null) => Me.Cage(id ?? this["userCageId"]) ?? Me.OrderedCages.First();
	}
}
