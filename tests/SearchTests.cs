/*
 * Drives the app through scripted screen commands to check student, teacher, class and course
 * searches and who may open their results. Each test logs in as one account, then passes commands
 * such as menu, type, tap, pick and go to Do and asserts on the screen text it returns. Later Do
 * calls continue from the screen the earlier ones left, so step order matters.
 */
using Xunit;

public class SearchTests : AppTest
{
    [Fact]
    public void TeacherSearchesStudentsAndOpensTranscriptByInstitutionType()
    {
        Login("P001", "mounir2024");
        var found = Do("menu Search Student", "type Name ben", "tap Search");
        Assert.Contains("2: students found", found);
        Assert.Contains("#1 1-E1001 | Amine Ben Salah | INF2A", found);
        Assert.Contains("#2 2-E2002 | Omar Ben Ali | BUS2A", found);

        // Rows 1 and 2 open different transcript layouts, and row numbers follow the #n order of
        // the listing.
        Assert.Contains("== All. Transcript ==", Do("tap Transcript 2"));
        Assert.Contains("Year Transcript", Do("go //SearchPage", "tap Transcript 1"));
        Assert.Contains("Amine Ben Salah / Matricule: E1001", Do("go //SearchPage", "tap Profile 1"));
    }

    [Fact]
    public void StudentActingOnAnotherRowIsRefusedAndAnEmptySearchSaysSo()
    {
        Login("E1002", "sara2024");
        // The fragment E100 matches several rows, and row 1 belongs to another student, so its
        // profile is refused while the logged-in student's own row 2 opens below.
        var screen = Do("menu Search Student", "type Id E100", "tap Search", "tap Profile 1");
        Assert.Contains("You are not authorized to access this service", screen);
        // A refused transcript leaves the user on the search screen.
        Assert.Contains("== Search Student ==", Do("tap Transcript 1"));
        Assert.Contains("Sara Trabelsi / Matricule: E1002", Do("tap Profile 2"));

        // A query matching nothing still shows a count line, with zero.
        Assert.Contains("0: students found", Do("go //SearchPage", "type Id X9", "tap Search"));
    }

    [Fact]
    public void TeacherSearchOpensTheTeachersProfile()
    {
        Login("E2002", "omar2024");
        var found = Do("menu Search Teacher", "type Last Name man", "tap Search");
        // Teacher search matches a last-name fragment, and its count wording differs from the
        // student search.
        Assert.Contains("1: teacher(s) found", found);
        Assert.Contains("#1 P002 | Rim Mansour | rim@school.example", found);
        var profile = Do("tap Profile 1");
        Assert.Contains("Rim Mansour / Matricule: P002", profile);
        Assert.Contains("Grade\nProfesseur", profile);
    }

    [Fact]
    public void StudentsOfAPickedClass()
    {
        Login("P001", "mounir2024");
        var classes = Do("menu Students List");
        Assert.Contains("Class: - (choices: INF2A | INF1A | GES1A | BUS1A | BUS2A)", classes);
        var students = Do("pick Class BUS2A");
        Assert.Contains("#1 E2001  Lina Jaziri  BUS2A", students);
        Assert.Contains("#2 E2002  Omar Ben Ali  BUS2A", students);
    }

    [Fact]
    public void StudentsResultsPerCourseBySemesterClassAndCourse()
    {
        Login("E1002", "sara2024");
        // Classes are offered after a semester is picked, and the same class lists different
        // courses for semester 2 below.
        Assert.Contains("Class: - (choices: INF2A | INF1A | GES1A | BUS1A | BUS2A)", Do("menu Courses/Students List", "pick Semestre Semester 1"));
        Assert.Contains("Course: - (choices: Algorithmique avancée | Bases de données)", Do("pick Class INF2A"));
        var results = Do("pick Course Bases de données");
        Assert.Contains("#1 E1001  Amine Ben Salah  10.10  C", results);
        Assert.Contains("#2 E1002  Sara Trabelsi  11.70  C", results);

        Assert.Contains("Course: - (choices: Développement mobile | Réseaux)", Do("pick Semestre Semester 2", "pick Class INF2A"));
    }

    [Fact]
    public void CoursesOfAPickedOption()
    {
        Login("P001", "mounir2024");
        Assert.Contains("Option: - (choices: Informatique | Gestion | Business)", Do("menu Courses list"));
        var courses = Do("pick Option Gestion");
        Assert.Contains("#1 GES101  Comptabilité  level 1  S1  Cf 2", courses);
        Assert.Contains("#2 GES102  Economie  level 1  S2  Cf 2", courses);
    }
}
