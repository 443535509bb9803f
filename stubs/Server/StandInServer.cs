// Stand-in for the servers the app calls (club backend, app portal, APK download, ZIPOD, weather): the routes.
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server;

/// <summary>
/// Every route the app reaches under Settings' one origin. The data is read fresh from seed.json
/// on each Build and kept in memory; one lock keeps the requests from changing it at once.
/// </summary>
public static class StandInServer
{
    static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        // Only the start ("Now listening on ...") and problems are logged, not every request.
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();
        var dane = new Dane(Path.Combine(AppContext.BaseDirectory, "seed.json"));

        // Club backend: the club "demo" at the root, any other under its identifier.
        app.MapPost("/AndroidCross.php", (Delegate)((HttpContext c) => Backend(c, dane, "demo")));
        app.MapPost("/{club}/AndroidCross.php", (HttpContext c, string club) => Backend(c, dane, club));
        // A resolution's attachment, which the app opens in the browser at the club's address.
        app.MapGet("/AndroidCross.php", (Delegate)((string method, string id) => Zalacznik(dane, "demo", method, id)));
        app.MapGet("/{club}/AndroidCross.php", (string club, string method, string id) => Zalacznik(dane, club, method, id));

        // App portal: the app versions, and the images the app loads from it.
        app.MapGet("/welcome/komunikat/{club?}", () => Odpowiedz(new JsonObject { ["wersje"] = Zablokuj(dane, () => dane.Root["wersje"].DeepClone()) }));
        app.MapGet("/images/{name}", (string name) =>
        {
            var obraz = Zablokuj(dane, () => dane.Root["obrazy"][name]?.ToString());
            return obraz == null ? Results.NotFound() : Results.Bytes(Convert.FromBase64String(obraz), name.EndsWith(".png") ? "image/png" : "image/jpeg");
        });

        // APK download, by the update activity and by the browser.
        var apk = Path.Combine(AppContext.BaseDirectory, dane.Root["apk"].ToString());
        app.MapGet("/pobierzAPK.php", () => Results.File(apk, "application/vnd.android.package-archive", "app.apk"));
        app.MapGet("/apk/app.apk", () => Results.File(apk, "application/vnd.android.package-archive", "app.apk"));

        // ZIPOD: a boar report as JSON; the reply carries the register's number for it.
        app.MapPost("/api/zgloszenie", async (HttpContext c) =>
        {
            JsonObject zgloszenie;
            try
            {
                zgloszenie = (JsonObject)await JsonNode.ParseAsync(c.Request.Body);
            }
            catch (JsonException)
            {
                return Results.BadRequest();
            }
            if (string.IsNullOrEmpty(zgloszenie["client_id"]?.ToString()) || string.IsNullOrEmpty(zgloszenie["nr_obwodu"]?.ToString()))
                return Results.BadRequest();
            return Odpowiedz(Zablokuj(dane, () =>
            {
                var lista = dane.Root["zipod"].AsArray();
                int id = lista.Count + 1;
                zgloszenie["id"] = id.ToString();
                zgloszenie["id_zgloszenia"] = $"ZIPOD/{DateTime.Now.Year}/{id:D4}";
                lista.Add(zgloszenie);
                return new JsonObject { ["id"] = id.ToString(), ["id_zgloszenia"] = zgloszenie["id_zgloszenia"].ToString() };
            }));
        });

        // Weather provider: the record of the nearest weather station.
        app.MapGet("/data/2.5/weather", (string lat, string lon) => Pogoda(dane, lat, lon, s => new JsonObject
        {
            ["name"] = s["name"].ToString(),
            ["main"] = new JsonObject { ["temp"] = s["temp"].ToString(), ["humidity"] = s["humidity"].ToString() },
            ["wind"] = new JsonObject { ["speed"] = s["wind"].ToString() },
            ["weather"] = new JsonArray(new JsonObject { ["description"] = s["opis"].ToString() }),
            ["sys"] = new JsonObject
            {
                ["sunrise"] = Dane.Dzis + "T" + s["wschod"],
                ["sunset"] = Dane.Dzis + "T" + s["zachod"]
            }
        }));
        app.MapGet("/astronomy", (string lat, string lon) => Pogoda(dane, lat, lon, s => new JsonObject
        {
            ["moonrise"] = s["ksiezyc_wschod"].ToString(),
            ["moonset"] = s["ksiezyc_zachod"].ToString()
        }));
        return app;
    }

    static T Zablokuj<T>(Dane dane, Func<T> f)
    {
        lock (dane)
            return f();
    }

    static IResult Odpowiedz(JsonNode n, int status = 200) => Results.Text(n.ToJsonString(Json), "application/json; charset=utf-8", null, status);

    static IResult Pogoda(Dane dane, string lat, string lon, Func<JsonObject, JsonObject> odpowiedz)
    {
        if (!double.TryParse(lat?.Replace(',', '.'), System.Globalization.NumberStyles.Float, Dane.Inv, out var la)
            || !double.TryParse(lon?.Replace(',', '.'), System.Globalization.NumberStyles.Float, Dane.Inv, out var lo))
            return Odpowiedz(new JsonObject { ["cod"] = "400", ["message"] = "wrong latitude or longitude" }, 400);
        return Odpowiedz(Zablokuj(dane, () => odpowiedz(dane.Root["pogoda"].AsArray().Cast<JsonObject>()
            .OrderBy(s => Math.Pow((double)s["lat"] - la, 2) + Math.Pow((double)s["lon"] - lo, 2)).First())));
    }

    static IResult Zalacznik(Dane dane, string club, string method, string id)
    {
        if (method != "PobierzZalacznikUchwaly")
            return Results.BadRequest();
        var z = Zablokuj(dane, () => dane.Kolo(club)?["zalaczniki"]?.AsArray().FirstOrDefault(x => x["id"]?.ToString() == id)?.DeepClone());
        return z == null ? Results.NotFound() : Results.Bytes(Convert.FromBase64String(z["plik"].ToString()), "application/pdf");
    }

    /// <summary>
    /// One club backend request: the form's "method" picks the operation. An unknown club answers
    /// a non-OK status (the app shows its own error); an unknown method answers 400.
    /// </summary>
    static async Task<IResult> Backend(HttpContext c, Dane dane, string club)
    {
        var form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : FormCollection.Empty;
        string method = form["method"].ToString();
        string origin = $"{c.Request.Scheme}://{c.Request.Host}/";
        var odp = Zablokuj(dane, () =>
        {
            var kolo = dane.Kolo(club);
            if (kolo == null)
                return Klub.Blad("Nieznany identyfikator koła: " + club);
            return new Klub(dane, kolo, club, form, origin).Wykonaj(method);
        });
        if (odp == null)
            return Odpowiedz(Klub.Blad("Nieznana metoda: " + method), 400);
        // A JSON string "" stands for the empty body that some calls answer.
        if (odp is JsonValue v && v.TryGetValue(out string s) && s == "")
            return Results.Text("", "text/html; charset=utf-8");
        return Odpowiedz(odp);
    }
}
