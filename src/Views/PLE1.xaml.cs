/*
 * Course-list page that, each time it appears, asks its OptionsViewModel to load options with mode
 * "1"; logout pushes a new LoginPage.
 */
using EvraBex.ViewModels;

namespace EvraBex.Views;

public partial class PLE1 : ContentPage
{
    public PLE1()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((OptionsViewModel)BindingContext).ChargerOption("1");
    }

    async void LogoutMenuItem_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new LoginPage());
    }
}
