// Stand-in of the school's API server: the documents the app shows in its PDFView, built from the
// records for the values in the address.
using System.Net;

namespace SchoolApi;

public static class Documents
{
    public static void Map(WebApplication app, SchoolData data)
    {
        IResult PdfOf(IEnumerable<string> lines) => Results.File(Pdf.Lines(lines), "application/pdf");
        IResult Html(string title, IEnumerable<string> items) => Results.Content(
            $"<html><body><h1>{WebUtility.HtmlEncode(title)}</h1><ul>{string.Concat(items.Select(i => $"<li>{WebUtility.HtmlEncode(i)}</li>"))}</ul></body></html>",
            "text/html; charset=utf-8");
        string Mat(string code) => data.Course(code)?.Matière ?? code;

        app.MapGet("/api/Docs/BL", (string Matricule) =>
        {
            var p = data.Person(Matricule);
            if (p == null || p.Role != "Student")
                return Results.NotFound();
            var i = data.Institution(p);
            var lines = new List<string> { i.LibInstitut, $"Bulletin {i.NumSess}: {p.Name} ({p.Matricule}), class {p.CodeClasse}", "" };
            lines.AddRange(data.Results.Where(r => r.Matricule == Matricule && r.NSes == i.NumSess)
                .Select(r => $"{r.CodeMat}  {Mat(r.CodeMat)}  {r.Moyenne:F2}  {r.Grade.Trim()}"));
            if (data.Decisions.FirstOrDefault(d => d.Matricule == Matricule && d.NSes == i.NumSess) is DecisionRow d)
                lines.AddRange(new[] { "", $"Moyenne générale: {d.MoyGenA:F2}", $"Décision: {d.DecFinale}" });
            return PdfOf(lines);
        });

        app.MapGet("/api/Docs/Emploi", (string TypeEmploi, string Code) =>
        {
            var slots = data.Timetable.Where(s => TypeEmploi == "ProfSes" ? s.Prof == Code : s.CodeClasse == Code).ToList();
            string who = TypeEmploi == "ProfSes" ? data.Person(Code)?.Name : "class " + Code;
            return PdfOf(new[] { $"Emploi du temps: {who}", "" }
                .Concat(slots.Select(s => $"{s.Jour}  {s.Heure}  {Mat(s.CodeMat)}  {(TypeEmploi == "ProfSes" ? s.CodeClasse : data.Person(s.Prof)?.Name)}  {s.Salle}")));
        });

        app.MapGet("/api/Docs/CalenExam", (string CodeClasse) =>
            PdfOf(new[] { $"Calendrier des contrôles: class {CodeClasse}", "" }
                .Concat(data.Exams.Where(e => e.CodeClasse == CodeClasse).Select(e => $"{e.Date}  {Mat(e.CodeMat)}  {e.Salle}"))));

        app.MapGet("/api/Docs/Actualites", () => Html("News", data.News.Select(n => $"{n.Date} {n.Title}: {n.Text}")));

        app.MapGet("/api/Docs/DemServiceEtd", (string Matricule) => data.Person(Matricule) is Person p
            ? Html($"Services: {p.Name} ({p.Matricule})", data.Services) : Results.NotFound());
    }
}
