/*
 * Student-list page: each time it appears it casts its BindingContext to ListEtdViewModel and
 * loads classes with mode 1; logout pushes a new LoginPage.
 */
using EvraBex.ViewModels;

namespace EvraBex.Views;

public partial class ListeEtd : ContentPage
{
    public ListeEtd()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        ((ListEtdViewModel)BindingContext).ChargerCL(1);
    }

    async void LogoutMenuItem_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new LoginPage());
    }
}
