using EvraBex.Helpers;
using EvraBex.Host;
using EvraBex.Platforms;
using Xunit;

public class AccountTests : AppTest
{
    [Fact]
    public void StartShowsLoginWithRoleMenusHiddenAndLoggedInItemsDisabled()
    {
        Assert.StartsWith("== Login ==", Do("show"));
        var flyout = Flyout();
        Assert.DoesNotContain("My registrations", flyout);
        Assert.DoesNotContain("Services", flyout);
        // A user who is not logged in sees this entry listed but greyed; the Flyout command
        // appends " (disabled)" when the shell item is not enabled.
        Assert.Contains("Search Student (disabled)", flyout);
    }

    [Fact]
    public void LoginStoresSessionShowsOwnProfileAndStudentMenus()
    {
        var screen = Login("E1001", "amine2024");

        // Render prints "== {Title} ==", so a title that begins with a space yields two spaces
        // after the marks; collapsing them lets one assertion hold either way.
        Assert.Contains("== User Profile", screen.Replace("==  ", "== "));
        Assert.Contains("Amine Ben Salah / Matricule: E1001", screen);
        Assert.Contains("Speciality", screen);
        Assert.Equal(("E1001", "Student", "1", "2024", "INF2A"), (Settings.UserName, Settings.Role, Settings.TypeEtbls, Settings.NSes, Settings.CDClasse));
        Assert.NotEmpty(Settings.AccessToken);
        var flyout = Flyout();
        Assert.Contains("My registrations", flyout);
        // The trailing newline makes the match fail when the line continues with " (disabled)", so
        // this checks the entry became enabled after login.
        Assert.Contains("Search Student\n", flyout);
    }

    [Fact]
    public void LoginRefusesEmptyFieldWrongPasswordAndOffline()
    {
        // Only the matricule is typed here, so the password is still empty. The next steps add a
        // wrong password, then the right one while offline, each keeping the earlier field values.
        Assert.Contains("All fields are required.", Do("type Matricule E1001", "tap Login"));
        Assert.Contains("Error: The user name or password is incorrect.", Do("type Password nope", "tap Login"));
        Assert.Contains("Vérifier la connexion INTERNET", Do("offline", "type Password amine2024", "tap Login"));
        Assert.StartsWith("== Login ==", Do("show"));

        // With the API stopped but the network reported online, the login must surface the
        // connection failure and must also stop its activity indicator, since Render prints
        // "(busy)" only while it runs.
        StopApi();
        var screen = Do("online", "tap Login");
        Assert.Contains("Connection refused", screen);
        Assert.DoesNotContain("(busy)", screen);
    }

    [Fact]
    public void RegisterCreatesAccountWithPhotoShownOnProfile()
    {
        // A 321-byte file lets three places be checked by size alone: the rendered image byte
        // count, the copy in the cache folder and the photo shown on the profile after login.
        var photo = Path.Combine(Folder, "face.jpg");
        File.WriteAllBytes(photo, new byte[321]);
        var screen = Do("tap Register", "type Matricule E1003", "type CIN 08345678", "date Date of birth 2004-03-02",
            "type Password pw1", "type Confirm password pw1", "pick Role Student", $"photo {photo}", "tap Pick photo");
        Assert.Contains("image: 321 bytes", screen);
        Assert.Contains("image: 321 bytes", Do("tap Take photo"));
        Assert.Equal(321, new FileInfo(Path.Combine(Folder, "cache", "face.jpg")).Length);
        Assert.Contains("Success :)", Do("tap Register"));

        screen = Do("go //LoginPage", "type Matricule E1003", "type Password pw1", "tap Login", "tap refreshcc");
        Assert.Contains("Youssef Haddad / Matricule: E1003", screen);
        Assert.Contains("image: 321 bytes", screen);
        Assert.Empty(Platform.Alerts);
    }

    [Fact]
    public void RegisterRefusesMissingFieldsMismatchUnknownCinAndSecondAccount()
    {
        // The Role was not yet picked and Confirm password is empty, so the required-fields
        // message comes first. Each later line fixes one field and expects the next refusal, until
        // the fifth submit hits the existing account.
        Assert.Contains("All fields are required.", Do("tap Register", "type Matricule E1003", "type CIN 08345678", "type Password pw1", "tap Register"));
        Assert.Contains("Error Password Confirmation.", Do("pick Role Student", "type Confirm password pw2", "tap Register"));
        Assert.Contains("No record matches", Do("type Confirm password pw1", "type CIN 1", "tap Register"));
        Assert.Contains("Success :)", Do("type CIN 08345678", "tap Register"));
        Assert.Contains("An account already exists", Do("tap Register"));

        StopApi();
        var screen = Do("tap Register");
        Assert.Contains("Connection refused", screen);
        Assert.DoesNotContain("(busy)", screen);
    }

    [Fact]
    public void PasswordResetByMailedTokenLetsTheNewPasswordLogIn()
    {
        Login("E1002", "sara2024");
        Do("tap Change Password", "type Matricule E1002", "type New password new1", "type Confirm password new1");
        Assert.Contains("Consult your EMAIL", Do("tap Send token by email"));
        // The reset token is taken from the last mail sent to this user: it is the word after
        // "is", with a trailing comma removed. A message containing "is X," yields X.
        string token = SchoolApi.Server.Outbox.Last(m => m.Contains("sara@")).Split(' ').SkipWhile(w => w != "is").Skip(1).First().TrimEnd(',');

        Assert.Contains("Please Reconnect and try again :(", Do("type Token 000000", "tap Reset password"));
        Assert.Contains("Success :)", Do($"type Token {token}", "tap Reset password"));
        Assert.Contains("Sara Trabelsi", Do("menu Logout", "type Matricule E1002", "type Password new1", "tap Login"));
    }

    [Fact]
    public void TeacherSeesAStudentsProfileFromSearchAndRefreshRestoresSession()
    {
        var own = Login("P001", "mounir2024");
        Assert.Contains("Grade", own);
        Assert.Contains("Maître assistant", own);

        var student = Do("menu Search Student", "type Id E1002", "tap Search", "tap Profile 1");
        Assert.Contains("Sara Trabelsi / Matricule: E1002", student);
        Assert.Contains("Speciality", student);
        Assert.DoesNotContain("[addphoto]", student);
        Assert.Equal("P001", Settings.UserName);

        // Clearing the session year checks that Refresh fetches it again from the API rather than
        // keeping what was shown.
        Settings.NSes = "";
        var refreshed = Do("menu Info. User", "tap Refresh");
        Assert.Equal("2024", Settings.NSes);
        Assert.Contains("Maître assistant", refreshed);

        // Starting the platform again on the same data folder acts as an app restart; the profile
        // must still show, so the session is read back from stored data.
        Platform.Start(Folder, ApiAddress);
        Assert.Contains("Maître assistant", Do("menu Info. User"));
    }

    [Fact]
    public void StudentAskingAnotherProfileIsRefused()
    {
        Login("E1002", "sara2024");
        // Leaving for the search page first makes the second route a real navigation to another
        // user's profile, which a student must be refused and sent back to Login.
        var screen = Do("go //SearchPage", "go //UserInfo?Matricule=E1001&Role=Student");
        Assert.Contains("[alert] Désolé: vous n'êtes pas autorisé à accéder à ce profile", Platform.Alerts);
        Assert.Contains("== Login ==", screen);
    }

    [Fact]
    public void PhotoUploadedFromOwnProfileIsServedBack()
    {
        Login("E2001", "lina2024");
        Do("tap refreshcc");
        Assert.Contains("[alert] <<->>.: Ce profil ne posséde pas de photo.", Platform.Alerts);

        var photo = Path.Combine(Folder, "new.jpg");
        File.WriteAllBytes(photo, Enumerable.Range(0, 200).Select(i => (byte)i).ToArray());
        Assert.Contains("Update Success", Do($"photo {photo}", "tap addphoto"));

        // Deleting the local copy forces the next refresh to download the photo. The byte
        // comparison then proves the served file equals the 200 uploaded bytes 0 to 199.
        File.Delete(Path.Combine(Folder, "appdata", "E2001.jpg"));
        Assert.Contains("image: 200 bytes", Do("tap refreshcc"));
        Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(Path.Combine(Folder, "appdata", "E2001.jpg")));
    }

    [Fact]
    public void LogoutClearsSessionHidesMenusAndShowsLogin()
    {
        Login("E1001", "amine2024");
        Assert.StartsWith("== Login ==", Do("menu Logout"));
        Assert.Equal("", Settings.UserName);
        Assert.DoesNotContain("My registrations", Flyout());
    }

    [Fact]
    public void UsernameManagerKeepsTheNameInPreferences()
    {
        // Nothing has been stored yet in this fresh data folder, so the default name comes back.
        Assert.Equal("DefaultUser123", UsernameManager.RetrieveUsername());
        UsernameManager.SetUsername("E1001");
        Assert.Equal("E1001", UsernameManager.RetrieveUsername());
    }
}

public class ExpiredTokenTests : AppTest
{
    /// <summary>
    /// A lifetime of 0.002 minutes is 120 ms, so each Thread.Sleep(300) below lets the token lapse
    /// before the next request.
    /// </summary>
    public ExpiredTokenTests() : base(tokenMinutes: "0.002") { }

    [Fact]
    public void ExpiredTokenOnProfileAlertsAndShowsLogin()
    {
        Login("E1001", "amine2024");
        Thread.Sleep(300);
        var screen = Do("go //SearchPage", "go //UserInfo");
        Assert.Contains("[alert] Erreur Login: Temps de connexion déppassé, Veuillez se reconnecter (Login)!", Platform.Alerts);
        Assert.Contains("== Login ==", screen);
    }

    [Fact]
    public void RecordsAfterTheSessionExpiredAskToLogIn()
    {
        Login("E1001", "amine2024");
        Thread.Sleep(300);
        Do("menu My Grades", "tap Consult grades", "menu My registrations", "tap Consult registrations",
            "menu My Results", "menu Moy. Gén", "tap Consulter");
        // Alerts are not cleared between steps. Grades, registrations and the year average each
        // add one, giving 3; opening My Results alone adds none for this user.
        Assert.Equal(3, Platform.Alerts.Count(a => a == "[alert] Erreur Login: Veuillez se connecter (Login)!"));

        Do("menu Logout");
        Login("E2001", "lina2024");
        Thread.Sleep(300);
        Do("menu My Results");
        // For this second user, opening My Results by itself already asks to log in, which raises
        // the running count from 3 to 4.
        Assert.Equal(4, Platform.Alerts.Count(a => a == "[alert] Erreur Login: Veuillez se connecter (Login)!"));
    }
}
