global using Platform = EvraBex.Host.Platform;
using EvraBex.Host;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the API stand-in on a free loopback port and the app through MauiProgram on the host's
/// platform stand-ins, with fresh data; Do runs host commands and returns the screen.
/// </summary>
public abstract class AppTest : IDisposable
{
    readonly WebApplication api;
    protected readonly string Folder = Path.Combine(Path.GetTempPath(), "evrabex-test-" + Guid.NewGuid().ToString("N"));
    protected string ApiAddress => api.Urls.First() + "/";

    protected AppTest(string tokenMinutes = "60")
    {
        api = SchoolApi.Server.Create(new[] { "--urls", "http://127.0.0.1:0", "--TokenMinutes", tokenMinutes });
        api.StartAsync().GetAwaiter().GetResult();
        Platform.Alerts.Clear();
        Platform.BrowserLog.Clear();
        Platform.Network = Microsoft.Maui.Networking.NetworkAccess.Internet;
        Platform.Start(Folder, ApiAddress);
    }

    protected static string Do(params string[] lines)
    {
        string screen = null;
        foreach (var line in lines)
            screen = Screen.Execute(line);
        return screen;
    }

    protected static string Login(string matricule, string password) =>
        Do($"type Matricule {matricule}", $"type Password {password}", "tap Login");

    protected static string Flyout() => Screen.Execute("flyout");

    protected void StopApi() => api.StopAsync().GetAwaiter().GetResult();

    public void Dispose()
    {
        StopApi();
        Directory.Delete(Folder, true);
    }
}
