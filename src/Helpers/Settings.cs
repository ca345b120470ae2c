/*
 * Each property reads and writes one string preference keyed by its own name;
 * ApiServices.LoginAsync fills Role and TypeEtbls, and pages read UserName and CDClasse to build
 * document addresses.
 */
using Microsoft.Maui.Storage;

namespace EvraBex.Helpers
{
    /// <summary>
    /// Session values kept in the app's preferences, so they survive a restart.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// A key never written reads as an empty string, not null, so Uri.EscapeDataString gets ""
        /// on a fresh install.
        /// </summary>
        static string Get(string key) => Preferences.Get(key, string.Empty);
        static void Set(string key, string value) => Preferences.Set(key, value);

        /// <summary>
        /// nameof makes the property name the stored key; renaming a property reads a new, empty
        /// key and loses the saved value.
        /// </summary>
        public static string AccessToken { get => Get(nameof(AccessToken)); set => Set(nameof(AccessToken), value); }
        public static string UserName { get => Get(nameof(UserName)); set => Set(nameof(UserName), value); }
        public static string Password { get => Get(nameof(Password)); set => Set(nameof(Password), value); }
        public static string DeviceID { get => Get(nameof(DeviceID)); set => Set(nameof(DeviceID), value); }
        public static string Role { get => Get(nameof(Role)); set => Set(nameof(Role), value); }
        public static string TypeEtbls { get => Get(nameof(TypeEtbls)); set => Set(nameof(TypeEtbls), value); }
        public static string NSes { get => Get(nameof(NSes)); set => Set(nameof(NSes), value); }
        public static string AliasIns { get => Get(nameof(AliasIns)); set => Set(nameof(AliasIns), value); }
        public static string CDClasse { get => Get(nameof(CDClasse)); set => Set(nameof(CDClasse), value); }
    }
}
