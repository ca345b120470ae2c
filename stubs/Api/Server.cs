// Stand-in of the school's API server (ASP.NET Core minimal API), for the app's Services/ApiServices:
// tokens, accounts, photos, password reset by a printed mail, the student records and documents.
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace SchoolApi;

public static class Server
{
    record Session(string Matricule, DateTime Expires);

    /// <summary>The mail stand-in: every mail sent, as printed.</summary>
    public static ConcurrentQueue<string> Outbox { get; } = new();
    record ResetToken(string Token, DateTime Expires);

    /// <summary>
    /// Builds the server from its arguments (--urls, --data, --TokenMinutes, --VersionApp).
    /// </summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var app = builder.Build();
        var config = app.Configuration;
        var data = SchoolData.Load(config["data"] ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
        var tokenLifetime = TimeSpan.FromMinutes(double.Parse(config["TokenMinutes"] ?? "60", System.Globalization.CultureInfo.InvariantCulture));
        string version = config["VersionApp"] ?? "1.0";
        var sessions = new ConcurrentDictionary<string, Session>();
        var resets = new ConcurrentDictionary<string, ResetToken>();

        Person Caller(HttpContext ctx)
        {
            string header = ctx.Request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ") && sessions.TryGetValue(header[7..], out var s) && s.Expires > DateTime.UtcNow
                ? data.Person(s.Matricule) : null;
        }
        IResult Error(string reason) => Results.Json(new { error = "invalid_grant", error_description = reason }, statusCode: 400);
        IResult Response(string status, string message) => Results.Json(new { Status = status, Message = message });
        IResult List<T>(HttpContext ctx, Func<Person, IEnumerable<T>> rows) =>
            Caller(ctx) is Person caller ? Results.Json(rows(caller).ToList()) : Results.Unauthorized();
        Func<string, string, bool> Like = SchoolData.Like;
        string Contains(string s) => "%" + s + "%";

        app.MapPost("/Token", async (HttpContext ctx) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            var account = data.Account(form["username"]);
            if (account == null || account.Password != form["password"])
                return Error("The user name or password is incorrect.");
            if (form["VersionApp"] != version)
                return Error($"Please update the application to version {version}.");
            if (!string.IsNullOrEmpty(account.IdDevice) && account.IdDevice != form["IdDevice"])
                return Error("This account is used on another device.");
            account.IdDevice = form["IdDevice"];
            var person = data.Person(account.Matricule);
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
            sessions[token] = new Session(account.Matricule, DateTime.UtcNow + tokenLifetime);
            return Results.Json(new Dictionary<string, object>
            {
                ["access_token"] = token, ["Role"] = person.Role, ["TypeEtbls"] = person.TypeEtbls,
            });
        });

        async Task<IResult> SaveUser(HttpContext ctx, bool register)
        {
            var form = await ctx.Request.ReadFormAsync();
            var person = data.Person(form["Username"]);
            if (register)
            {
                if (person == null || person.CIN != form["CIN"] || person.Role != form["Role"])
                    return Response("Error", "No record matches this matricule, CIN and role.");
                if (data.Account(person.Matricule) != null)
                    return Response("Error", "An account already exists for this matricule.");
                if (string.IsNullOrEmpty(form["Password"]))
                    return Response("Error", "The password is required.");
                data.Accounts.Add(new Account { Matricule = person.Matricule, Password = form["Password"], IdDevice = form["IdDevice"] });
            }
            else if (Caller(ctx) is not Person caller || caller.Matricule != person?.Matricule)
                return Response("Error", "Please reconnect and try again.");
            if (!string.IsNullOrEmpty(form["Email"]))
                person.Email = form["Email"];
            if (form.Files["photo"] is IFormFile photo)
            {
                using var ms = new MemoryStream();
                await photo.CopyToAsync(ms);
                data.Account(person.Matricule).Photo = Convert.ToBase64String(ms.ToArray());
            }
            return Response("Success", register ? "Account created" : "Profile updated");
        }
        app.MapPost("/api/Account/Register", (HttpContext ctx, HttpRequest request) => SaveUser(ctx, true));
        app.MapPost("/api/Account/Update", (HttpContext ctx, HttpRequest request) => SaveUser(ctx, false));

        app.MapPost("/api/Account/SendMailResetPW", (string Matricule) =>
        {
            var person = data.Person(Matricule);
            if (person == null || data.Account(Matricule) == null || string.IsNullOrEmpty(person.Email))
                return Results.NotFound();
            string token = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
            resets[Matricule] = new ResetToken(token, DateTime.UtcNow.AddMinutes(15));
            string mail = $"[mail] to {person.Email}: your password reset token is {token}, valid for 15 minutes";
            Outbox.Enqueue(mail);
            Console.WriteLine(mail);
            return Results.Ok();
        });
        app.MapPost("/api/Account/ResetPW", async (HttpContext ctx) =>
        {
            var form = await ctx.Request.ReadFormAsync();
            string matricule = form["Matricule"];
            if (!resets.TryGetValue(matricule, out var reset) || reset.Token != form["TokenEmail"] || reset.Expires < DateTime.UtcNow
                || string.IsNullOrEmpty(form["Password"]))
                return Results.BadRequest();
            data.Account(matricule).Password = form["Password"];
            resets.TryRemove(matricule, out _);
            return Results.Ok();
        });

        app.MapGet("/api/Account/UserInfo", (HttpContext ctx, string Matricule) =>
        {
            if (Caller(ctx) is not Person caller)
                return Results.Json(new[] { new { Username = "Error" } });
            var p = data.Person(Matricule);
            if (p == null || (caller.Role == "Student" && p.Role == "Student" && caller.Matricule != p.Matricule))
                return Results.Json(Array.Empty<object>());
            var i = data.Institution(p);
            return Results.Json(new[] { new
            {
                p.Matricule, Username = p.Name, p.CIN, p.Email, i.LibInstitut, i.AliasInstitut, i.TypeEtbls, NumSess = i.NumSess,
                p.Opt, p.Niveau, p.CodeClasse, p.Grade, p.Dpt, p.Situation,
            } });
        });
        app.MapGet("/api/Account/UserPhoto", (HttpContext ctx, string Matricule) =>
        {
            if (Caller(ctx) is not Person caller)
                return Results.Json(new[] { new { Username = "Error" } });
            var account = data.Account(Matricule);
            if (account?.Photo == null || (caller.Role == "Student" && data.Person(Matricule)?.Role == "Student" && caller.Matricule != Matricule))
                return Results.Json(Array.Empty<object>());
            return Results.Json(new[] { new { Username = Matricule, ProfilePicture = account.Photo } });
        });

        app.MapGet("/api/Etudiant/InsAdm", (HttpContext ctx, string Matricule, string NSes, string TypeEtbls) => List(ctx, _ =>
            data.InsAdm.Where(r => Like(r.Matricule, Matricule) && string.CompareOrdinal(r.NSes, NSes) <= 0
                && data.Person(r.Matricule)?.TypeEtbls == TypeEtbls)
            .OrderBy(r => r.NSes).Select(r => new { r.Matricule, r.AnnUniv, data.Institution(data.Person(r.Matricule)).LibInstitut, r.Opt, r.Niveau, r.CodeClasse, r.DateIns, r.Situation })));

        app.MapGet("/api/Etudiant/InsPdg", (HttpContext ctx, string Matricule, string NSes, string Mode) => List(ctx, _ =>
            data.InsPdg.Where(r => Like(r.Matricule, Matricule) && (Mode == "ITSes" || r.NSes == NSes))
            .Select(r => (Row: r, Course: data.Course(r.CodeMat))).OrderBy(r => r.Row.NSes).ThenBy(r => r.Course.Semestre)
            .Select(r => new { AnnUniv = data.InsAdm.FirstOrDefault(a => a.NSes == r.Row.NSes)?.AnnUniv, r.Course.Semestre, r.Row.CodeMat, r.Course.Matière, r.Course.Coef, r.Row.TypeIns })));

        app.MapGet("/api/Etudiant/Notes", (HttpContext ctx, string Matricule, string NSes, string Session) => List(ctx, _ =>
            data.Notes.Where(r => Like(r.Matricule, Matricule) && Like(r.NSes, NSes) && r.Session == Session)
            .Select(r => new { r.CodeMat, data.Course(r.CodeMat).Matière, r.Session, r.NoteDS, r.NoteExam, r.Moyenne })));

        app.MapGet("/api/Etudiant/ResultatMat", (HttpContext ctx, string Matricule, string Opt, string Niv, string CodeClasse, string CodeMat, string NSes, string Semestre) =>
            List(ctx, _ => data.Results.Select(r => (Row: r, Person: data.Person(r.Matricule), Course: data.Course(r.CodeMat)))
            .Where(r => Like(r.Row.Matricule, Matricule) && Like(r.Person.Opt, Opt) && Like(r.Person.Niveau, Niv) && Like(r.Person.CodeClasse, CodeClasse)
                && Like(r.Row.CodeMat, CodeMat) && Like(r.Row.NSes, NSes) && Like(r.Course.Semestre, Semestre))
            .OrderBy(r => r.Row.Matricule).ThenBy(r => r.Row.CodeMat)
            .Select(r => new { r.Row.Matricule, NmPm = r.Person.Name, r.Person.CodeClasse, r.Course.Semestre, r.Row.CodeMat, r.Course.Matière,
                TypeIns = data.InsPdg.FirstOrDefault(i => i.Matricule == r.Row.Matricule && i.CodeMat == r.Row.CodeMat)?.TypeIns, r.Course.Coef, r.Row.Moyenne, r.Row.Grade })));

        app.MapGet("/api/Etudiant/ResultatDec", (HttpContext ctx, string Matricule, string NSes) => List(ctx, _ =>
            data.Decisions.Where(d => Like(d.Matricule, Matricule) && Like(d.NSes, NSes))));
        app.MapGet("/api/Etudiant/HistoDec", (HttpContext ctx, string Matricule) => List(ctx, _ =>
            data.Decisions.Where(d => Like(d.Matricule, Matricule)).OrderBy(d => d.AnnUniv)));

        app.MapGet("/api/Etudiant/Transcript", (HttpContext ctx, string Matricule, string NSes, string Semestre) => List(ctx, _ =>
            data.TranscriptOf(Matricule, t => Semestre == "0" || t.NSes == NSes && t.Semestre == Semestre)));

        app.MapGet("/api/Etudiant/SearchEtd", (HttpContext ctx, string Matricule, string Nom) => List(ctx, _ =>
            data.People.Where(p => p.Role == "Student" && Like(p.Matricule, Contains(Matricule)) && Like(p.Name, Contains(Nom)))
            .Select(p => new { Matricule = p.TypeEtbls + "-" + p.Matricule, NMPM = p.Name, p.CodeClasse })));
        app.MapGet("/api/Etudiant/ListEtd", (HttpContext ctx, string CodeClasse) => List(ctx, _ =>
            data.People.Where(p => p.Role == "Student" && Like(p.CodeClasse, CodeClasse))
            .Select(p => new { p.Matricule, NMPM = p.Name, p.CodeClasse })));
        app.MapGet("/api/Prof/SearchProf", (HttpContext ctx, string Nom, string Prenom) => List(ctx, _ =>
            data.People.Where(p => p.Role == "Teacher" && Like(p.Prenom, Contains(Nom)) && Like(p.Nom, Contains(Prenom)))
            .Select(p => new { p.Matricule, Username = p.Name, p.Email })));

        bool Teaches(Classe c, string semestre) => data.Courses.Any(m => m.Opt == c.OtionCL && m.Niveau == c.Niv && Like(m.Semestre, semestre));
        app.MapGet("/api/Scolarite/ListCL", (HttpContext ctx, int Mode, string Opt, string Niv, string Semestre) => List(ctx, _ =>
            data.Classes.Where(c => Like(c.OtionCL, Opt) && Like(c.Niv, Niv) && (Mode == 1 || Teaches(c, Semestre)))));
        app.MapGet("/api/Scolarite/PLE", (HttpContext ctx, string Opt, string Niv, string Semestre, string CodeClasse) => List(ctx, _ =>
            data.Courses.Where(m => Like(m.Opt, Opt) && Like(m.Niveau, Niv) && Like(m.Semestre, Semestre)
                && data.Classes.Any(c => Like(c.CodeClasse, CodeClasse) && c.OtionCL == m.Opt && c.Niv == m.Niveau))
            .OrderBy(m => m.Niveau).ThenBy(m => m.Semestre)
            .Select(m => new { m.CodeMat, m.Matière, m.Opt, m.Niveau, m.Semestre, m.Coef, m.Credit })));
        app.MapGet("/api/Scolarite/Options", (HttpContext ctx) => List(ctx, _ => data.Classes.Select(c => c.OtionCL).Distinct()));

        Documents.Map(app, data);
        return app;
    }
}
