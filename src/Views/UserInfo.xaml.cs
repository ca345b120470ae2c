/*
 * Shows a user's profile page whose data comes from a view model created with the page. Shell
 * query parameters supply the user's Matricule and Role, and each falls back to the stored
 * Settings value when absent. Every time the page appears, it asks the view model to load that
 * user, and the button opens the password-change page.
 */
using Microsoft.Maui.Controls.Xaml;
using EvraBex.Helpers;
using EvraBex.ViewModels;

namespace EvraBex.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
[QueryProperty(nameof(Matricule), nameof(Matricule))]
[QueryProperty(nameof(Role), nameof(Role))]
public partial class UserInfo : ContentPage
{
    readonly UserInfoViewModel vm;
    public string _Matricule;
    public string Matricule
    {
        // The setter only runs when a query supplies the value, so the getter also falls back to
        // Settings.UserName when no query arrived.
        get { return _Matricule ?? Settings.UserName; }
        set
        {
            // Null, or no query at all, falls back to the signed-in user's name, so opening the page
            // with no query shows the current user's own profile.
            if (value != null)
                _Matricule = Uri.UnescapeDataString(value);
            else
                _Matricule = Settings.UserName;
        }
    }

    public string _Role;
    public string Role
    {
        get { return _Role ?? Settings.Role; }
        set
        {
            // Unlike Matricule, the role is stored exactly as received, without URI unescaping.
            if (value != null)
                _Role = value;
            else
                _Role = Settings.Role;
        }
    }
    public UserInfo()
    {
        InitializeComponent();
        vm = new UserInfoViewModel();
        BindingContext = vm;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Yielding lets OnAppearing return before loading begins, so the page appears without
        // waiting for Charger.
        await Task.Yield();
        await vm.Charger(Matricule, Role);
    }

    private async void Button_OnClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new ChangePW());
    }
}
