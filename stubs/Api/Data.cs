// Stand-in of the school's API server: the records it serves, read from data.json beside it.
// Changes (accounts, photos, passwords) are kept in memory for the life of the process.
using System.Text.Json;
using System.Text.RegularExpressions;

namespace SchoolApi;

public class Institution { public string TypeEtbls { get; set; } public string LibInstitut { get; set; } public string AliasInstitut { get; set; } public string NumSess { get; set; } }

public class Person
{
    public string Matricule { get; set; } public string Role { get; set; } public string TypeEtbls { get; set; }
    public string Nom { get; set; } public string Prenom { get; set; } public string CIN { get; set; } public string Email { get; set; }
    public string Opt { get; set; } public string Niveau { get; set; } public string CodeClasse { get; set; }
    public string Grade { get; set; } public string Dpt { get; set; } public string Situation { get; set; }
    public string Name => Prenom + " " + Nom;
}

public class Account { public string Matricule { get; set; } public string Password { get; set; } public string IdDevice { get; set; } public string Photo { get; set; } }
public class Classe { public string CodeClasse { get; set; } public string OtionCL { get; set; } public string Niv { get; set; } }
public class Course { public string CodeMat { get; set; } public string Matière { get; set; } public string Opt { get; set; } public string Niveau { get; set; } public string Semestre { get; set; } public double Coef { get; set; } public double Credit { get; set; } public string Prof { get; set; } }
public class InsAdmRow { public string Matricule { get; set; } public string NSes { get; set; } public string AnnUniv { get; set; } public string Opt { get; set; } public string Niveau { get; set; } public string CodeClasse { get; set; } public string DateIns { get; set; } public string Situation { get; set; } }
public class InsPdgRow { public string Matricule { get; set; } public string NSes { get; set; } public string CodeMat { get; set; } public string TypeIns { get; set; } }
public class NoteRow { public string Matricule { get; set; } public string NSes { get; set; } public string Session { get; set; } public string CodeMat { get; set; } public double? NoteDS { get; set; } public double? NoteExam { get; set; } public double? Moyenne { get; set; } }
public class ResultRow { public string Matricule { get; set; } public string NSes { get; set; } public string CodeMat { get; set; } public double Moyenne { get; set; } public string Grade { get; set; } }
public class DecisionRow { public string Matricule { get; set; } public string NSes { get; set; } public string AnnUniv { get; set; } public string Niveau { get; set; } public double MoyGenPA { get; set; } public string DecSesPrin { get; set; } public double MoyGenA { get; set; } public string DecFinale { get; set; } }
public class TranscriptRow { public string Matricule { get; set; } public string NSes { get; set; } public string AnnUniv { get; set; } public string Semestre { get; set; } public string CodeMat { get; set; } public string TypeIns { get; set; } public string Grade { get; set; } }
public class SlotRow { public string CodeClasse { get; set; } public string Prof { get; set; } public string Jour { get; set; } public string Heure { get; set; } public string CodeMat { get; set; } public string Salle { get; set; } }
public class ExamRow { public string CodeClasse { get; set; } public string Date { get; set; } public string CodeMat { get; set; } public string Salle { get; set; } }
public class NewsRow { public string Date { get; set; } public string Title { get; set; } public string Text { get; set; } }

public class SchoolData
{
    public List<Institution> Institutions { get; set; } = new();
    public List<Person> People { get; set; } = new();
    public List<Account> Accounts { get; set; } = new();
    public List<Classe> Classes { get; set; } = new();
    public List<Course> Courses { get; set; } = new();
    public List<InsAdmRow> InsAdm { get; set; } = new();
    public List<InsPdgRow> InsPdg { get; set; } = new();
    public List<NoteRow> Notes { get; set; } = new();
    public List<ResultRow> Results { get; set; } = new();
    public List<DecisionRow> Decisions { get; set; } = new();
    public List<TranscriptRow> Transcript { get; set; } = new();
    public List<SlotRow> Timetable { get; set; } = new();
    public List<ExamRow> Exams { get; set; } = new();
    public List<NewsRow> News { get; set; } = new();
    public List<string> Services { get; set; } = new();

    public static SchoolData Load(string path) => JsonSerializer.Deserialize<SchoolData>(File.ReadAllText(path));

    public Person Person(string matricule) => People.FirstOrDefault(p => p.Matricule == matricule);
    public Account Account(string matricule) => Accounts.FirstOrDefault(a => a.Matricule == matricule);
    public Course Course(string code) => Courses.FirstOrDefault(c => c.CodeMat == code);
    public Institution Institution(Person p) => Institutions.First(i => i.TypeEtbls == p.TypeEtbls);

    /// <summary>
    /// SQL LIKE: '%' any run, '_' one character, case-insensitive; an empty pattern matches all.
    /// </summary>
    public static bool Like(string value, string pattern) =>
        string.IsNullOrEmpty(pattern) || Regex.IsMatch(value ?? "",
            "^" + Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase);

    static double Points(string grade) => grade?.Trim() switch { "A" => 4, "B" => 3, "C" => 2, "D" => 1, _ => 0 };

    /// <summary>
    /// Transcript rows with their semester, year and cumulative credit and GPA figures, computed
    /// from the course rows up to and including each row's semester.
    /// </summary>
    public IEnumerable<object> TranscriptOf(string matricule, Func<TranscriptRow, bool> keep)
    {
        var person = Person(matricule);
        var rows = Transcript.Where(t => t.Matricule == matricule)
            .Select(t => (Row: t, Credit: Course(t.CodeMat)?.Credit ?? 0)).ToList();
        string Order(TranscriptRow t) => t.AnnUniv + "/" + t.Semestre;
        double Gpa(IEnumerable<(TranscriptRow Row, double Credit)> set) =>
            set.Sum(r => r.Credit) == 0 ? 0 : Math.Round(set.Sum(r => Points(r.Row.Grade) * r.Credit) / set.Sum(r => r.Credit), 2);
        double Earned(IEnumerable<(TranscriptRow Row, double Credit)> set) => set.Where(r => Points(r.Row.Grade) > 0).Sum(r => r.Credit);
        foreach (var r in rows.Where(r => keep(r.Row)).OrderBy(r => Order(r.Row)).ThenBy(r => r.Row.CodeMat))
        {
            var semester = rows.Where(o => Order(o.Row) == Order(r.Row)).ToList();
            var cumulative = rows.Where(o => string.CompareOrdinal(Order(o.Row), Order(r.Row)) <= 0).ToList();
            var year = cumulative.Where(o => o.Row.AnnUniv == r.Row.AnnUniv).ToList();
            yield return new
            {
                Key = "S" + r.Row.Semestre, r.Row.Matricule, NmPm = person?.Name, r.Row.AnnUniv, r.Row.Semestre, r.Row.CodeMat,
                Course(r.Row.CodeMat)?.Matière, r.Row.TypeIns, r.Credit, r.Row.Grade,
                ErndCrdMat = Points(r.Row.Grade) > 0 ? r.Credit : 0,
                RegistredCrd = semester.Sum(o => o.Credit), TErndCrd = Earned(semester), SemesterGPA = Gpa(semester),
                TCumRegistredCrd = cumulative.Sum(o => o.Credit), TCumErndCrd = Earned(cumulative), CumGPA = Gpa(cumulative),
                AcdYGPA = Gpa(year),
                Dec = Decisions.FirstOrDefault(d => d.Matricule == matricule && d.AnnUniv == r.Row.AnnUniv)?.DecFinale ?? "",
            };
        }
    }
}
