/*
 * MAUI page whose logout menu item navigates to a new login page.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using EvraBex.ViewModels;

namespace EvraBex.Views;

public partial class InsPdg : ContentPage
{
    public InsPdg()
    {
        InitializeComponent();
    }

    async private void LogoutMenuItem_Clicked(object sender, EventArgs e)
    {
        // PushAsync stacks the login page above this page instead of replacing it.
        await Navigation.PushAsync(new LoginPage());
    }
}
