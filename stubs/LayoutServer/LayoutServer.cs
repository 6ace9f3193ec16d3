// Plain stand-in for the game's layout server (user_func.php, layout_upload.php, layout_func.php and the layouts/ files).
// Bound to 127.0.0.1; state lives in memory and in a folder of its own; the verifier/hash fields are not verified.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using Record = System.Collections.Generic.Dictionary<string, string>;

public class LayoutServer
{
    class Layout
    {
        public Record m_data;
        public long m_order; // newest first, even within one second
    }

    // Keeps the host from hooking Ctrl+C / SIGTERM of the process it runs in.
    class NoLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken a_token)
        {
            return Task.CompletedTask;
        }

        public Task StopAsync(CancellationToken a_token)
        {
            return Task.CompletedTask;
        }
    }

    public string m_root;
    WebApplication m_app;
    string m_folder;
    readonly object m_lock = new object();
    readonly List<string> m_guids = new List<string>();
    readonly List<Record> m_accounts = new List<Record>();
    readonly Dictionary<int, Layout> m_layouts = new Dictionary<int, Layout>();
    int m_nextId = 1;
    long m_sequence;

    public static LayoutServer Start(string a_url, string a_folder)
    {
        LayoutServer s = new LayoutServer { m_folder = Path.GetFullPath(a_folder) };
        Directory.CreateDirectory(Path.Combine(s.m_folder, "tmp"));
        Directory.CreateDirectory(Path.Combine(s.m_folder, "layouts"));
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.AddSingleton<IHostLifetime, NoLifetime>();
        WebApplication app = s.m_app = builder.Build();
        app.Urls.Add(a_url);
        app.MapPost("/scripts/user_func.php", s.UserFunc);
        app.MapPost("/scripts/layout_upload.php", s.Upload);
        app.MapPost("/scripts/layout_func.php", s.LayoutFunc);
        app.MapGet("/layouts/{a_id}/{a_file}", s.GetFile);
        app.MapGet("/{**a_rest}", () => "OK");
        app.StartAsync().GetAwaiter().GetResult();
        s.m_root = app.Urls.First().TrimEnd('/') + "/"; // the real port once bound
        return s;
    }

    public void Stop()
    {
        m_app.StopAsync().GetAwaiter().GetResult();
        m_app.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }

    public static void Main(string[] a_args)
    {
        LayoutServer server = Start(a_args.Length > 0 ? a_args[0] : "http://127.0.0.1:5080", a_args.Length > 1 ? a_args[1] : "layout-server-data");
        Console.WriteLine("Layout server at " + server.m_root);
        Thread.Sleep(Timeout.Infinite);
    }

    static string Now()
    {
        return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
    }

    static async Task<IFormCollection> ReadForm(HttpRequest a_request)
    {
        return a_request.HasFormContentType ? await a_request.ReadFormAsync() : FormCollection.Empty;
    }

    static string F(IFormCollection a_form, string a_key)
    {
        return a_form[a_key].ToString();
    }

    static string Json(string a_key, string a_key2, object a_value)
    {
        return JsonSerializer.Serialize(new Dictionary<string, object> { [a_key] = new Dictionary<string, object> { [a_key2] = a_value } });
    }

    async Task<string> UserFunc(HttpRequest a_request)
    {
        IFormCollection form = await ReadForm(a_request);
        string status = F(form, "status");
        lock (m_lock)
        {
            int index = m_guids.IndexOf(F(form, "id")) + 1;
            if (status == "create" && index == 0)
            {
                string now = Now();
                m_guids.Add(F(form, "id"));
                index = m_guids.Count;
                m_accounts.Add(new Record { ["id"] = index.ToString(), ["username"] = "", ["register_timestamp"] = now, ["last_updated_timestamp"] = now,
                    ["facebook_id"] = F(form, "facebook_id"), ["disabled"] = "0", ["device_id"] = F(form, "device_id") });
            }
            if (status == "load")
            {
                return Json("account", "data", index > 0 ? new[] { m_accounts[index - 1] } : new Record[0]);
            }
            return (status == "check" || status == "create") && index > 0 ? index.ToString() : "";
        }
    }

    async Task<IResult> Upload(HttpRequest a_request)
    {
        IFormFile file = (await ReadForm(a_request)).Files["fileUpload"];
        string name = Path.GetFileName(a_request.Query["RemoteFile"].ToString());
        if (file == null || name.Length == 0)
        {
            return Results.BadRequest();
        }
        using (FileStream stream = File.Create(Path.Combine(m_folder, "tmp", name)))
        {
            await file.CopyToAsync(stream);
        }
        return Results.Text("OK");
    }

    async Task<string> LayoutFunc(HttpRequest a_request)
    {
        IFormCollection form = await ReadForm(a_request);
        string status = F(form, "status");
        int.TryParse(F(form, "id"), out int id);
        lock (m_lock)
        {
            if (status == "search")
            {
                return Search(form);
            }
            if (status == "create")
            {
                id = m_nextId++;
                m_layouts[id] = new Layout { m_data = new Record { ["id"] = id.ToString(), ["user_id"] = F(form, "user_id"), ["registered"] = Now(),
                    ["last_updated"] = "", ["file_dir"] = "layouts/" + id + "/", ["name"] = "", ["version"] = "", ["votes"] = "0" } };
            }
            if (!m_layouts.TryGetValue(id, out Layout layout))
            {
                return "";
            }
            string dir = Path.Combine(m_folder, "layouts", id.ToString());
            switch (status)
            {
                case "check":
                    return id.ToString();
                case "create":
                case "update":
                    layout.m_data["name"] = F(form, "name");
                    layout.m_data["version"] = F(form, "version");
                    layout.m_data["last_updated"] = Now();
                    layout.m_order = ++m_sequence;
                    Directory.CreateDirectory(dir);
                    string tmp = Path.GetFileName(F(form, "tmp_filename"));
                    MoveIfPresent(tmp, Path.Combine(dir, id + ".twb"));
                    MoveIfPresent(Path.ChangeExtension(tmp, ".png"), Path.Combine(dir, id + ".png"));
                    return id.ToString();
                case "delete":
                    m_layouts.Remove(id);
                    if (Directory.Exists(dir))
                    {
                        Directory.Delete(dir, true);
                    }
                    return "OK";
                case "vote":
                    int.TryParse(F(form, "vote"), out int vote);
                    layout.m_data["votes"] = (int.Parse(layout.m_data["votes"]) + vote).ToString();
                    return layout.m_data["votes"];
            }
            return "";
        }
    }

    // Moves <folder>/tmp/<a_name> to a_to when it is there.
    void MoveIfPresent(string a_name, string a_to)
    {
        string from = Path.Combine(m_folder, "tmp", a_name);
        if (a_name.Length > 0 && File.Exists(from))
        {
            File.Move(from, a_to, true);
        }
    }

    string Search(IFormCollection a_form)
    {
        string text = F(a_form, "search_str");
        int limit = int.TryParse(F(a_form, "listing_limit"), out int l) ? Math.Max(l, 0) : 100;
        IEnumerable<Layout> found = m_layouts.Values.Where(a_layout => a_layout.m_data["name"].Contains(text, StringComparison.OrdinalIgnoreCase));
        found = F(a_form, "listing_status") == "votes"
            ? found.OrderByDescending(a_layout => int.Parse(a_layout.m_data["votes"])).ThenByDescending(a_layout => a_layout.m_order)
            : found.OrderByDescending(a_layout => a_layout.m_order);
        List<Layout> results = found.Take(limit).ToList();
        Dictionary<string, object> list = new Dictionary<string, object> { ["count"] = results.Count.ToString() };
        for (int i = 0; i < results.Count; ++i)
        {
            list["layout" + i] = new[] { results[i].m_data };
        }
        return Json("data", "layouts", new[] { list });
    }

    IResult GetFile(string a_id, string a_file)
    {
        string path = Path.Combine(m_folder, "layouts", Path.GetFileName(a_id), Path.GetFileName(a_file));
        return File.Exists(path) ? Results.Bytes(File.ReadAllBytes(path), "application/octet-stream") : Results.NotFound();
    }
}
