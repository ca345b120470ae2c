/*
 * Checks each records page the app lists, logging in as a user and choosing flyout entries and
 * tabs. It asserts on the rendered rows. Render prints a list row as "#n" followed by its visible
 * texts joined with " | ", and a multi-line label with " / " in place of its line breaks. The two
 * user types see different tab titles, such as "Reg. Adm" and "Ins. Adm", and the tests call these
 * menu modes.
 */
using Xunit;

public class RecordTests : AppTest
{
    [Fact]
    public void AdminRegistrationsOfBothMenuModes()
    {
        Login("E1001", "amine2024");
        var mode1 = Do("menu My registrations", "menu Reg. Adm", "tap Consult registrations");
        Assert.Contains("#1 2023/2024 | Institut Supérieur des Etudes Technologiques | Informatique - level 1 - class INF1A", mode1);
        Assert.Contains("#2 2024/2025", mode1);

        Do("menu Logout");
        Login("E2001", "lina2024");
        var mode2 = Do("menu My registrations", "menu Ins. Adm", "tap Consult registrations");
        // The tabs line is printed only when the section has more than one visible tab; the
        // starred title is the tab currently selected.
        Assert.Contains("tabs: *Ins. Adm* | Course registration | All C. Reg.", mode2);
        Assert.Contains("#2 2024/2025 | School of Business and Technology | Business - level 2 - class BUS2A | Date: 2024-09-04 | Enrolled", mode2);
    }

    [Fact]
    public void CourseRegistrationsOfThisSessionAndOfAll()
    {
        Login("E1001", "amine2024");
        var session = Do("menu My registrations", "menu Reg. pedagogic", "tap Consult courses registrations");
        Assert.Contains("#3 2 | INF203 | Développement mobile | 3 | Normal", session);
        // The session list must end at three rows, while the History tab below shows at least
        // five.
        Assert.DoesNotContain("#4", session);

        var all = Do("menu History", "tap Consult courses registrations");
        Assert.Contains("#1 1 | INF101 | Programmation C | 2 | Normal", all);
        Assert.Contains("#5 2 | INF203", all);
    }

    [Fact]
    public void GradesOfMainAndControlSessions()
    {
        Login("E1001", "amine2024");
        // Both rows fit Moy = 0.3×DS + 0.7×Exam: 0.3×8 + 0.7×7.5 = 7.65 in the main session and
        // 0.3×8 + 0.7×11 = 10.1 in the control session.
        Assert.Contains("#2 Bases de données | DS: 8  Exam: 7.5  Moy: 7.65", Do("menu My Grades", "tap Consult grades"));
        Assert.Contains("#1 Bases de données | DS: 8  Exam: 11  Moy: 10.1", Do("menu Notes Ses CTL", "tap Consult grades"));
    }

    [Fact]
    public void NoGradesGiveTheirAlert()
    {
        Login("E1002", "sara2024");
        Do("menu My Grades", "menu Notes Ses CTL", "tap Consult grades");
        Assert.Equal(new[] { "[alert] Erreur Login: Pas de Notes dîsponibles" }, Platform.Alerts);
    }

    [Fact]
    public void CourseResultsOfBothMenuModes()
    {
        Login("E1001", "amine2024");
        var mode1 = Do("menu My Results", "menu Course Rslt", "tap View course results");
        // The " / " separators come from line breaks inside one label of the row template.
        Assert.Contains("#1 Algorithmique avancée  /     -Type.Ins: Normal  /     -Cf:2 |  B", mode1);

        Do("menu Logout");
        Login("E2001", "lina2024");
        var mode2 = Do("menu My Results", "menu Course Rslt", "tap View course results");
        Assert.Contains("#2 Corporate Finance  /     -Type.Ins: Regular  /     -Cf:1 |  F", mode2);
    }

    [Fact]
    public void YearAverageAndResultsHistory()
    {
        Login("E1001", "amine2024");
        var year = Do("menu My Results", "menu Moy. Gén", "tap Consulter");
        Assert.Contains("#1 Décision Finale: Admis | 2024/2025 | Moy Ses P.: 9.40 | Décision Ses. P: Contrôle | Moy Finale: 10.60", year);
        // Only one year-average row may appear for this student.
        Assert.DoesNotContain("#2", year);

        var history = Do("menu Histo.", "tap OK");
        Assert.Contains("#1 2023/2024 | Niveau: 1 | Moy Ses P: 11.20", history);
        Assert.Contains("#2 2024/2025 | Niveau: 2", history);
    }

    [Fact]
    public void TranscriptHistoryGroupedByYearForSelfAndSearchedStudent()
    {
        Login("E2001", "lina2024");
        var own = Do("menu My Results", "menu All. Transcript");
        // The group header is not a numbered row, so the year prints on its own line, directly
        // followed by the first label of the page.
        Assert.Contains("2023/2024\nLina Jaziri", own);
        Assert.Contains("#4 S1 | Corporate Finance | Regular | 3 | F  | 0", own);
        Assert.Contains("T.Cum. Earned crd:9", own);
        Assert.Contains("Cum. GPA:2.75", own);

        Do("menu Logout");
        Login("P002", "rim2024");
        var searched = Do("menu Search Student", "type Id E2002", "tap Search", "tap Transcript 1");
        Assert.Contains("== All. Transcript ==", searched);
        Assert.Contains("Omar Ben Ali", searched);
        Assert.Contains("#2 S1 | Corporate Finance | Retake | 3 | B  | 3", searched);
    }

    [Fact]
    public void YearTranscriptBySemesterWithItsSummary()
    {
        Login("E2001", "lina2024");
        // "pick Semester Semester 1" finds the picker titled Semester and selects its choice
        // "Semester 1".
        var first = Do("menu My Results", "menu Year Transcript", "pick Semester Semester 1");
        Assert.Contains("#2 Corporate Finance | Regular | Crd 3 | F  | ECrd 0", first);
        // The newline pins the value to exactly 2, so a GPA such as 2.75 would not match.
        Assert.Contains("Semester GPA: 2\n", first);
        Assert.Contains("Cum. GPA: 2.75", first);

        var summer = Do("pick Semester Summer");
        Assert.Contains("#1 Internship | Regular | Crd 2 | B  | ECrd 2", summer);
        Assert.Contains("Cum. registred credits: 17", summer);
        Assert.Contains("Registred credits: 2\n", summer);
    }
}
