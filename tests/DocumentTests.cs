/*
 * Checks the documents the app opens in its document view: transcripts, timetables, exam calendar,
 * news and services pages, and the About link. Each document is fetched from the address printed
 * on the screen, and its text is searched. The About test checks only the browser log.
 */
using System.Text;
using Xunit;

public class DocumentTests : AppTest
{
    static string Document(string screen, out bool pdf)
    {
        // Render prints the document view as one "document: URI" line, with " (pdf)" appended when
        // the view treats it as a PDF; Single fails if the page shows none or several.
        var line = screen.Split('\n').Single(l => l.StartsWith("document: "));
        pdf = line.EndsWith(" (pdf)");
        var uri = line["document: ".Length..].Replace(" (pdf)", "");
        var bytes = new HttpClient().GetByteArrayAsync(uri).GetAwaiter().GetResult();
        // The "(pdf)" flag the screen shows must agree with the content, judged by the "%PDF-"
        // header in the first five bytes.
        Assert.Equal(pdf, Encoding.ASCII.GetString(bytes, 0, 5) == "%PDF-");
        // PDF bytes are read as Latin-1 so each byte maps to one character. The PDF string escapes
        // \( and \) are then undone so assertions can use plain parentheses.
        return pdf ? Encoding.Latin1.GetString(bytes).Replace("\\(", "(").Replace("\\)", ")") : Encoding.UTF8.GetString(bytes);
    }

    [Fact]
    public void BulletinOfSelfFromMenuAndOfASearchedStudent()
    {
        Login("E1001", "amine2024");
        var own = Document(Do("menu My Results", "menu Year Transcript"), out bool pdf);
        Assert.True(pdf);
        Assert.Contains("Bulletin 2024: Amine Ben Salah (E1001), class INF2A", own);
        Assert.Contains("INF202  Bases de donn\u00e9es  10.10  C", own);
        Assert.Contains("D\u00e9cision: Admis", own);

        Do("menu Logout");
        Login("P001", "mounir2024");
        var searched = Document(Do("menu Search Student", "type Id E1002", "tap Search", "tap Transcript 1"), out _);
        Assert.Contains("Sara Trabelsi (E1002)", searched);
    }

    [Fact]
    public void TimetableOfTheStudentsClassAndOfTheTeacherButNotForAnAdmin()
    {
        Login("E1001", "amine2024");
        var student = Document(Do("menu Timetable"), out bool pdf);
        Assert.True(pdf);
        Assert.Contains("Emploi du temps: class INF2A", student);
        Assert.DoesNotContain("INF1A", student);

        Do("menu Logout");
        Login("P001", "mounir2024");
        var teacher = Document(Do("menu Timetable"), out _);
        Assert.Contains("Emploi du temps: Mounir Gharbi", teacher);
        Assert.Contains("Programmation C  INF1A", teacher);

        Do("menu Logout");
        Login("A001", "nadia2024");
        // An admin login gets no timetable document; choosing the menu leaves the profile page
        // shown.
        Assert.Contains("User Profile", Do("menu Timetable"));
    }

    [Fact]
    public void ExamCalendarOfTheStudentsClass()
    {
        Login("E1001", "amine2024");
        var calendar = Document(Do("menu My Exams"), out bool pdf);
        Assert.True(pdf);
        Assert.Contains("2025-01-10 09:00  Bases de donn\u00e9es  A2", calendar);
    }

    [Fact]
    public void NewsAndStudentServicesPages()
    {
        Login("E1001", "amine2024");
        var news = Document(Do("menu News"), out bool pdf);
        Assert.False(pdf);
        Assert.Contains("Career day", news);
        Assert.Contains("Services: Amine Ben Salah (E1001)", Document(Do("menu Services"), out _));
    }

    [Fact]
    public void AboutOpensTheSchoolSite()
    {
        Do("menu About", "tap Learn more");
        // Tapping the About button must open exactly one external address, as recorded by the
        // platform's browser log.
        Assert.Equal(new[] { "http://www.school.example/" }, Platform.BrowserLog);
    }
}
