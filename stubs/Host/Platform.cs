// Stand-in for the phone platform that MAUI has no head for here: a UI thread with its dispatcher,
// the application and its window with plain handlers, MAUI Essentials (Preferences, Connectivity,
// FileSystem, MediaPicker, Browser) and alerts. The text screen and the tests both start the app
// through Platform.Start.
using System.Collections.Concurrent;
using System.Reflection;
using System.Text.Json;
using HarmonyLib;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace EvraBex.Host;

public static class Platform
{
    public static UiThread Ui { get; private set; }
    public static string DataFolder { get; private set; }
    public static Window Window { get; private set; }
    public static Shell Shell => (Shell)Window.Page;
    public static Action<string> Output { get; set; } = Console.WriteLine;
    public static List<string> Alerts { get; } = new();
    public static List<string> BrowserLog { get; } = new();
    public static NetworkAccess Network { get; set; } = NetworkAccess.Internet;
    /// <summary>The file that the next photo pick or capture returns.</summary>
    public static string NextPhoto { get; set; }

    static bool patched;
    static IMauiContext Context;

    static PlainHandler Handler()
    {
        var handler = new PlainHandler();
        handler.SetMauiContext(Context);
        return handler;
    }

    /// <summary>
    /// Starts the app as a phone does: dispatcher, Essentials, services, application, window.
    /// </summary>
    public static void Start(string dataFolder, string apiAddress)
    {
        DataFolder = Path.GetFullPath(dataFolder);
        Directory.CreateDirectory(DataFolder);
        Constants.BaseApiAddress = apiAddress.TrimEnd('/') + "/";
        Ui ??= new UiThread();
        Ui.Run(() =>
        {
            if (!patched)
            {
                DispatcherProvider.SetCurrent(new HostDispatcherProvider());
                DependencyService.Register<IFontNamedSizeService, HostFontSizes>();
                new Harmony("EvraBex.Host").Patch(AccessTools.Method(typeof(FileBase), "PlatformOpenReadAsync"),
                    prefix: new HarmonyMethod(typeof(Platform), nameof(OpenRead)));
                patched = true;
            }
            SetEssential(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(DataFolder, "preferences.json")));
            SetEssential(typeof(Connectivity), "SetCurrent", new HostConnectivity());
            SetEssential(typeof(FileSystem), "SetCurrent", new HostFileSystem());
            SetEssential(typeof(Microsoft.Maui.Media.MediaPicker), "SetDefault", new HostMediaPicker());
            SetEssential(typeof(Browser), "SetDefault", new HostBrowser());

            var services = new HostServices(MauiProgram.CreateMauiApp().Services);
            var application = new HostApplication(services);
            IPlatformApplication.Current = application;
            var context = new MauiContext(services);
            var app = (Application)services.GetRequiredService<IApplication>();
            application.Application = app;
            Window = (Window)((IApplication)app).CreateWindow(new ActivationState(context));
            Context = context;
            Window.Handler = Handler();
            ((IWindow)Window).Created();
            ((IWindow)Window).Activated();
            Realize();
        });
    }

    /// <summary>
    /// Creates the page of the shell's current content, as a platform does when it shows it.
    /// </summary>
    public static void Realize()
    {
        if (Shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
            content.GetOrCreateContent();
        foreach (var element in new Element[] { Shell, Shell.CurrentPage }.Concat(Shell.Navigation.NavigationStack).Concat(Shell.Navigation.ModalStack))
            if (element != null && element.Handler == null)
                element.Handler = Handler();
    }

    static void SetEssential(Type type, string setter, object implementation) =>
        type.GetMethod(setter, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)!.Invoke(null, new[] { implementation });

    static bool OpenRead(FileBase __instance, ref Task<Stream> __result)
    {
        __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
        return false;
    }

    internal static void Alert(AlertArguments args)
    {
        string line = $"[alert] {args.Title}: {args.Message}";
        Alerts.Add(line);
        Output(line);
        // Alerts are answered at once, with no dialog shown: the result is true whenever the alert
        // has an accept button and false otherwise, whereas MAUI shows the alert and waits for the
        // user's choice.
        args.SetResult(args.Accept != null);
    }
}

/// <summary>
/// The UI thread: runs an action, then pumps posted work until the app is idle (no queued work
/// and no async void method running).
/// </summary>
public sealed class UiThread : SynchronizationContext
{
    readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new();
    int operations;
    public Thread Thread { get; private set; }

    public override void Post(SendOrPostCallback d, object state) => queue.Add((d, state));

    public override void Send(SendOrPostCallback d, object state)
    {
        if (Thread.CurrentThread == Thread)
            d(state);
        else
        {
            using var done = new ManualResetEventSlim();
            Post(s => { d(s); done.Set(); }, state);
            done.Wait();
        }
    }

    public override void OperationStarted() => Interlocked.Increment(ref operations);
    public override void OperationCompleted() => Interlocked.Decrement(ref operations);

    public void Run(Action action)
    {
        var previous = Current;
        Thread = Thread.CurrentThread;
        SetSynchronizationContext(this);
        try
        {
            action();
            var deadline = DateTime.UtcNow.AddSeconds(15);
            while (DateTime.UtcNow < deadline)
            {
                if (queue.TryTake(out var work, 20))
                    work.Callback(work.State);
                else if (Volatile.Read(ref operations) <= 0 && !queue.TryTake(out work, 150))
                    break;
                else if (work.Callback != null)
                    work.Callback(work.State);
            }
        }
        finally
        {
            SetSynchronizationContext(previous);
        }
    }
}

class HostDispatcher : IDispatcher
{
    public bool IsDispatchRequired => Thread.CurrentThread != Platform.Ui.Thread;
    public bool Dispatch(Action action) { Platform.Ui.Post(_ => action(), null); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Dispatch(action));
        return true;
    }
    public IDispatcherTimer CreateTimer() => new HostTimer(this);
}

class HostTimer : IDispatcherTimer
{
    readonly HostDispatcher dispatcher;
    Timer timer;
    public HostTimer(HostDispatcher dispatcher) => this.dispatcher = dispatcher;
    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; } = true;
    public bool IsRunning => timer != null;
    public event EventHandler Tick;
    public void Start() => timer ??= new Timer(_ => dispatcher.Dispatch(() =>
    {
        if (!IsRepeating) Stop();
        Tick?.Invoke(this, EventArgs.Empty);
    }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    public void Stop() { timer?.Dispose(); timer = null; }
}

class HostDispatcherProvider : IDispatcherProvider
{
    readonly HostDispatcher dispatcher = new();
    public IDispatcher GetForCurrentThread() => dispatcher;
}

class HostApplication : IPlatformApplication
{
    public HostApplication(IServiceProvider services) => Services = services;
    public IServiceProvider Services { get; }
    public IApplication Application { get; set; }
}

/// <summary>
/// The app's services, plus the alert subscription that a platform registers (its interface is
/// internal to MAUI, so a DispatchProxy stands for it).
/// </summary>
class HostServices : IServiceProvider, IKeyedServiceProvider
{
    static readonly Type AlertSubscription = typeof(Shell).Assembly.GetType("Microsoft.Maui.Controls.Platform.IAlertManagerSubscription")!;
    readonly IServiceProvider inner;
    readonly object alerts = DispatchProxy.Create(AlertSubscription, typeof(AlertProxy));

    public HostServices(IServiceProvider inner) => this.inner = inner;

    public object GetService(Type serviceType) => serviceType == AlertSubscription ? alerts : inner.GetService(serviceType);
    public object GetKeyedService(Type serviceType, object serviceKey) => ((IKeyedServiceProvider)inner).GetKeyedService(serviceType, serviceKey);
    public object GetRequiredKeyedService(Type serviceType, object serviceKey) => ((IKeyedServiceProvider)inner).GetRequiredKeyedService(serviceType, serviceKey);
}

public class AlertProxy : DispatchProxy
{
    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
        if (targetMethod.Name == "OnAlertRequested")
            Platform.Alert((AlertArguments)args[1]);
        return null;
    }
}

/// <summary>A handler with no native view: the window and pages get one, as a renderer gives them.</summary>
class PlainHandler : ElementHandler<IElement, object>, IViewHandler
{
    public PlainHandler() : base(new PropertyMapper<IElement, PlainHandler>()) { }
    protected override object CreatePlatformElement() => new object();
    public bool HasContainer { get; set; }
    public object ContainerView => null;
    IView IViewHandler.VirtualView => VirtualView as IView;
    /// <summary>
    /// No native view is measured or arranged here: the desired size is always zero and arranging
    /// does nothing, whereas MAUI's platform handlers measure and lay out a real view.
    /// </summary>
    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;
    public void PlatformArrange(Rect frame) { }
}

/// <summary>Preferences kept in a JSON file, so settings survive a restart.</summary>
class FilePreferences : IPreferences
{
    readonly string path;
    readonly Dictionary<string, string> values;

    public FilePreferences(string path)
    {
        this.path = path;
        values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new();
    }

    static string Key(string key, string sharedName) => sharedName == null ? key : sharedName + "/" + key;
    void Save() => File.WriteAllText(path, JsonSerializer.Serialize(values));

    public bool ContainsKey(string key, string sharedName = null) => values.ContainsKey(Key(key, sharedName));
    public void Remove(string key, string sharedName = null) { values.Remove(Key(key, sharedName)); Save(); }
    /// <summary>
    /// Every stored key is removed whatever sharedName is given, whereas MAUI's
    /// Preferences.Clear(sharedName) empties only that shared container.
    /// </summary>
    public void Clear(string sharedName = null) { values.Clear(); Save(); }

    public void Set<T>(string key, T value, string sharedName = null)
    {
        if (value == null)
            values.Remove(Key(key, sharedName));
        else
            values[Key(key, sharedName)] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        Save();
    }

    public T Get<T>(string key, T defaultValue, string sharedName = null) =>
        values.TryGetValue(Key(key, sharedName), out var value)
            ? (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
}

class HostFontSizes : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 20, _ => 14,
    };
}

class HostConnectivity : IConnectivity
{
    /// <summary>
    /// The only profile is always Ethernet, and ConnectivityChanged drops its handlers, so changing
    /// Platform.Network never raises the event, whereas MAUI raises it when network access changes.
    /// </summary>
    public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.Ethernet };
    public NetworkAccess NetworkAccess => Platform.Network;
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
}

class HostFileSystem : IFileSystem
{
    static string Folder(string name) => Directory.CreateDirectory(Path.Combine(Platform.DataFolder, name)).FullName;
    public string CacheDirectory => Folder("cache");
    public string AppDataDirectory => Folder("appdata");
    /// <summary>
    /// Package files are opened as plain paths, relative to the working directory, whereas MAUI
    /// reads them from the app package.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(filename));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(filename));
}

class HostMediaPicker : Microsoft.Maui.Media.IMediaPicker
{
    public bool IsCaptureSupported => true;
    static Task<FileResult> Photo() =>
        Task.FromResult(Platform.NextPhoto == null ? null : new FileResult(Path.GetFullPath(Platform.NextPhoto)));
    /// <summary>
    /// No picker or camera is shown and the options are ignored: photo picks and captures return
    /// the file named in NextPhoto, or null when it is unset, and video picks always give nothing.
    /// </summary>
    public Task<FileResult> PickPhotoAsync(Microsoft.Maui.Media.MediaPickerOptions options = null) => Photo();
    public Task<FileResult> CapturePhotoAsync(Microsoft.Maui.Media.MediaPickerOptions options = null) => Photo();
    public async Task<List<FileResult>> PickPhotosAsync(Microsoft.Maui.Media.MediaPickerOptions options = null) => new() { await Photo() };
    public Task<FileResult> PickVideoAsync(Microsoft.Maui.Media.MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);
    public Task<List<FileResult>> PickVideosAsync(Microsoft.Maui.Media.MediaPickerOptions options = null) => Task.FromResult(new List<FileResult>());
    public Task<FileResult> CaptureVideoAsync(Microsoft.Maui.Media.MediaPickerOptions options = null) => Task.FromResult<FileResult>(null);
}

class HostBrowser : IBrowser
{
    /// <summary>
    /// The address is only logged, and success is always reported; no browser is launched, unlike
    /// MAUI.
    /// </summary>
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        Platform.BrowserLog.Add(uri.ToString());
        Platform.Output($"[browser] {uri}");
        return Task.FromResult(true);
    }
}
