// Stand-in for the game's server: a small HTTP program on 127.0.0.1 serving a folder.
// POST games/get_ads.php answers {"status":"ok","ads":[...]} from the folder's ads.json, leaving out
// the bundle ids in the posted `watched` list (an error status when there is no ads file);
// POST games/report_stat.php prints the stat and answers ok; a GET sends the file at its path, or else
// the file of that name at the folder's top (the share image sits there: its path names the game).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

public sealed class GameServer
{
    private readonly HttpListener listener = new HttpListener();
    private readonly string folder;

    /// <summary>What it printed, a line a request.</summary>
    public readonly List<string> lines = new List<string>();

    public GameServer(string folder, int port)
    {
        this.folder = Path.GetFullPath(folder);
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(Serve);
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 1 ? int.Parse(args[1]) : 8080;
        new GameServer(args.Length > 0 ? args[0] : "sample", port);
        Console.WriteLine("serving on http://127.0.0.1:" + port + "/ (Ctrl+C ends)");
        Task.Delay(-1).Wait();
    }

    public void Stop()
    {
        listener.Close();
    }

    private void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception e)
            {
                Print("error " + e.Message);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }

    private void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        byte[] body;
        if (context.Request.HttpMethod == "POST")
        {
            string posted = new StreamReader(context.Request.InputStream).ReadToEnd();
            var form = HttpUtility.ParseQueryString(posted);
            if (path.EndsWith("/get_ads.php"))
            {
                string watched = form["watched"] ?? "";
                Print("get_ads app_name=" + form["app_name"] + " watched=" + watched);
                string file = Path.Combine(folder, "ads.json");
                bool listed = File.Exists(file);
                JsonArray ads = new JsonArray();
                foreach (JsonNode ad in listed ? JsonNode.Parse(File.ReadAllText(file)).AsArray() : new JsonArray())
                {
                    if (!watched.Split(':').Contains((string)ad["bundle_id"]))
                    {
                        ads.Add(ad.DeepClone());
                    }
                }
                body = Encoding.UTF8.GetBytes(new JsonObject { ["status"] = listed ? "ok" : "error", ["ads"] = ads }.ToJsonString());
            }
            else
            {
                Print("report_stat stat=" + form["stat"] + " bundle_id=" + form["bundle_id"] + " app_name=" + form["app_name"]);
                body = Encoding.UTF8.GetBytes("{\"status\":\"ok\"}");
            }
        }
        else
        {
            string file = Path.GetFullPath(Path.Combine(folder, path.TrimStart('/')));
            Print("GET " + path);
            if (!File.Exists(file))
            {
                file = Path.Combine(folder, Path.GetFileName(path));
            }
            if (!File.Exists(file))
            {
                context.Response.StatusCode = 404;
                return;
            }
            body = File.ReadAllBytes(file);
        }
        context.Response.OutputStream.Write(body, 0, body.Length);
    }

    private void Print(string line)
    {
        lock (lines)
        {
            lines.Add(line);
        }
        Console.WriteLine(line);
    }
}
