/*
 * Resolves services from the running app's container, such as MauiProgram's singletons.
 */
namespace EvraBex.Helpers
{
    public static class ServiceHelper
    {
        public static T GetService<T>() => IPlatformApplication.Current.Services.GetService<T>();
    }
}
