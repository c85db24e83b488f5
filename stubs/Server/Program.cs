// Stand-in for the school's web service, which can't be had here: it answers every address, query and
// posted form that the app calls, from the seed file beside it, and keeps new records and uploaded files
// while it runs. Start it with --urls http://127.0.0.1:PORT.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Server;

public static class SchoolServer
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var data = new SchoolData(Path.Combine(AppContext.BaseDirectory, "seed.json"));
        var files = Path.Combine(AppContext.BaseDirectory, "files");
        var uploads = Directory.CreateTempSubdirectory("ralvoria-server-").FullName;

        app.MapGet("/MOBILE/mobile_api.aspx", (HttpRequest r) => data.Shop(r.Query["fn"], r.Query));
        app.MapMethods("/MOBILE/user_api.aspx", new[] { "GET", "POST" }, async (HttpRequest r) => data.Users(r.Query["op"], await Fields(r)));
        app.MapMethods("/MOBILE/user_accounts.aspx", new[] { "GET", "POST" }, async (HttpRequest r) => data.Accounts(r.Query["fn"], await Fields(r)));
        app.MapGet("/MOBILE/api.aspx", (HttpRequest r) => data.Teachers(r.Query["data"], r.Query));

        app.MapPost("/MOBILE/content/ContentWriter.aspx", async (HttpRequest r) =>
        {
            var file = (await r.ReadFormAsync()).Files.FirstOrDefault();
            var name = Path.GetFileName(r.Headers["FileName"].ToString());
            if (file == null || name == "")
                return Results.BadRequest("No file");
            var folder = Directory.CreateDirectory(Path.Combine(uploads, "content")).FullName;
            await using (var stored = File.Create(Path.Combine(folder, name)))
                await file.CopyToAsync(stored);
            data.AddContent(name, file.Length, r.Headers["Subject"], r.Headers["Description"], r.Headers["Owner"]);
            return Results.Ok("File Saved");
        }).DisableAntiforgery();
        app.MapGet("/MOBILE/content/{name}", (string name) => Serve(name, Path.Combine(uploads, "content"), Path.Combine(files, "content")));

        app.MapPost("/MOBILE/tosadmin/img/memberphotos/Uploader.aspx", async (HttpRequest r) =>
        {
            var file = (await r.ReadFormAsync()).Files.FirstOrDefault();
            var user = data.User(r.Query["username"]);
            if (file == null || user == null)
                return Results.BadRequest("No such user or file");
            var name = user["user_id"] + "_" + Path.GetFileName(file.FileName.Trim('"'));
            var folder = Directory.CreateDirectory(Path.Combine(uploads, "memberphotos")).FullName;
            await using (var stored = File.Create(Path.Combine(folder, name)))
                await file.CopyToAsync(stored);
            data.SetPhoto(user, name);
            return Results.Ok("Photo Saved");
        }).DisableAntiforgery();
        app.MapGet("/MOBILE/tosadmin/img/memberphotos/{name}", (string name) => Serve(name, Path.Combine(uploads, "memberphotos")));

        return app;
    }

    /// <summary>
    /// The query's fields and, when the app posts a form (passwords and personal data), the form's.
    /// </summary>
    static async Task<IQueryCollection> Fields(HttpRequest r) => r.HasFormContentType
        ? new QueryCollection(r.Query.Concat(await r.ReadFormAsync()).ToDictionary(f => f.Key, f => f.Value))
        : r.Query;

    static IResult Serve(string name, params string[] folders)
    {
        var path = folders.Select(f => Path.Combine(f, Path.GetFileName(name))).FirstOrDefault(File.Exists);
        return path == null ? Results.NotFound() : Results.File(path, "application/octet-stream", name);
    }
}

/// <summary>
/// The service's records, as the app's models name their fields.
/// </summary>
class SchoolData
{
    readonly JsonObject db;

    public SchoolData(string seedPath) => db = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();

    IEnumerable<JsonObject> Table(string name) => db[name].AsArray().Select(n => n.AsObject());

    static string S(JsonNode node) => node?.ToString() ?? "";

    static IResult Json(IEnumerable<JsonObject> rows) =>
        Results.Text(new JsonArray(rows.Select(r => (JsonNode)r.DeepClone()).ToArray()).ToJsonString(), "application/json");

    static IResult Text(string text) => Results.Text(text, "text/plain");

    static IResult Unknown(string what) => Results.BadRequest("Unknown request: " + what);

    int NextId(string table, string key) => Table(table).Select(r => int.Parse(S(r[key]))).DefaultIfEmpty().Max() + 1;

    public JsonObject User(string email) =>
        Table("users").FirstOrDefault(u => S(u["user_email"]) == email && u["closed"]?.GetValue<bool>() != true);

    public IResult Shop(string fn, IQueryCollection q)
    {
        lock (db)
        {
            var products = Table("products");
            return fn switch
            {
                "Trending" => Json(products.Where(p => p["trending"]?.GetValue<bool>() == true)),
                "Featured" => Json(products.Where(p => p["featured"]?.GetValue<bool>() == true)),
                "AllProducts" => Json(products),
                "CategoryProducts" => Json(products.Where(p => S(p["categoryID"]) == q["catID"])),
                "Categories" => Json(Table("categories").Select(c =>
                {
                    var prices = products.Where(p => S(p["categoryID"]) == S(c["ID"])).Select(p => decimal.Parse(S(p["price"]), CultureInfo.InvariantCulture)).ToList();
                    var category = c.DeepClone().AsObject();
                    category["productCount"] = prices.Count.ToString(CultureInfo.InvariantCulture);
                    category["price_range"] = prices.Count == 0 ? "-" : FormattableString.Invariant($"{prices.Min()} - {prices.Max()}");
                    return category;
                })),
                _ => Unknown(fn),
            };
        }
    }

    public IResult Users(string op, IQueryCollection q)
    {
        lock (db)
        {
            switch (op)
            {
                case "Login":
                    var user = User(q["email"]);
                    return Json(user != null && S(user["user_password"]) == q["pass"] ? new[] { Public(user) } : Array.Empty<JsonObject>());
                case "NewAccount":
                    if (Table("users").Any(u => S(u["user_email"]) == q["email"]))
                        return Text("Account Exists: that email is already registered");
                    db["users"].AsArray().Add(new JsonObject
                    {
                        ["user_id"] = NextId("users", "user_id"),
                        ["user_email"] = q["email"].ToString(),
                        ["user_password"] = q["pass"].ToString(),
                        ["user_full_names"] = q["full_name"].ToString(),
                        ["user_phone"] = q["phone"].ToString(),
                        ["user_address"] = q["phy_address"].ToString(),
                        ["user_job"] = q["job"].ToString(),
                    });
                    return Text("Account Created. Login to continue");
                case "MyChildren":
                    return Json(Table("students").Where(s => S(s["user_email"]) == q["email"]));
                case "StudentResults":
                    return Json(Exam("results", q));
                case "StudentSummaryResults":
                    return Json(Exam("summaries", q));
                case "CoreContacts":
                    return Json(Table("contacts"));
                case "Notices":
                    return Json(Table("notices"));
                default:
                    return Unknown(op);
            }
        }
    }

    static JsonObject Public(JsonObject user)
    {
        var shown = user.DeepClone().AsObject();
        shown.Remove("user_password");
        return shown;
    }

    /// <summary>
    /// One student's records of one exam: exID is the exam's name as the app's picker shows it.
    /// </summary>
    IEnumerable<JsonObject> Exam(string table, IQueryCollection q)
    {
        var exam = Table("exams").FirstOrDefault(e => S(e["name"]) == q["exID"]);
        return Table(table).Where(r => exam != null && S(r["ExamID"]) == S(exam["ExamID"]) && S(r["adm_no"]) == q["admno"]
                                       && S(r["ExamTerm"]) == q["trm"] && S(r["ExamYear"]) == q["yr"]);
    }

    public IResult Accounts(string fn, IQueryCollection q)
    {
        lock (db)
        {
            var user = User(q["email"]);
            switch (fn)
            {
                case "ChangePassword":
                    if (user == null || S(user["user_password"]) != q["password"])
                        return Text("Wrong Current Password. Password not changed");
                    user["user_password"] = q["newpassword"].ToString();
                    return Text("Password Changed Successfully");
                case "Photo":
                    return Text(S(user?["photo"]));
                case "Payment":
                    return Json(Table("payments").Where(p => S(p["user_name"]) == q["email"]));
                case "CloseAccount":
                    if (user == null || S(user["user_phone"]) != q["phone"])
                        return Text("Account Not Found");
                    user["closed"] = true;
                    return Text("Account Closed");
                default:
                    return Unknown(fn);
            }
        }
    }

    public IResult Teachers(string data, IQueryCollection q)
    {
        lock (db)
        {
            switch (data)
            {
                case "joblist":
                    return Json(Table("jobs"));
                case "NewJob":
                    if (!DateTime.TryParse(q["deadline"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var deadline))
                        return Text("Invalid deadline. Advert not posted");
                    db["jobs"].AsArray().Add(new JsonObject
                    {
                        ["ID"] = NextId("jobs", "ID").ToString(CultureInfo.InvariantCulture),
                        ["advert_title"] = q["title"].ToString(),
                        ["school"] = q["school"].ToString(),
                        ["details"] = q["details"].ToString(),
                        ["contacts"] = q["contacts"].ToString(),
                        ["deadline"] = deadline,
                        ["job_status"] = "Open",
                    });
                    return Text("Job Advert Posted");
                case "subjects":
                    return Json(Table("subjects"));
                case "content":
                    return Json(Table("content").Where(c => S(c["sub_code"]) == q["subcode"]));
                case "allcontent":
                    return Json(Table("content"));
                case "onlineresources":
                    return Json(Table("resources"));
                default:
                    return Unknown(data);
            }
        }
    }

    public void AddContent(string fileName, long bytes, string subject, string description, string owner)
    {
        lock (db)
            db["content"].AsArray().Add(new JsonObject
            {
                ["doid"] = NextId("content", "doid").ToString(CultureInfo.InvariantCulture),
                ["sub_code"] = subject,
                ["owner"] = owner,
                ["description"] = description,
                ["file_size"] = Math.Round(bytes / 1048576.0, 2),
                ["file_name"] = fileName,
                ["date_uploaded"] = DateTime.Now,
            });
    }

    public void SetPhoto(JsonObject user, string name)
    {
        lock (db)
            user["photo"] = name;
    }
}
