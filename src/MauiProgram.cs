/*
 * Builds the app with App as root; ISharedService and AppViewModel are singletons, so every page
 * resolving them shares one instance and its stored values.
 */
using EvraBex.Abstract;
using EvraBex.ViewModels;

namespace EvraBex
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder.UseMauiApp<App>();
            builder.Services.AddSingleton<ISharedService, SharedService>();
            builder.Services.AddSingleton<AppViewModel>();
            return builder.Build();
        }
    }
}
