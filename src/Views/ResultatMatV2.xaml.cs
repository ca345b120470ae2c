/*
 * Code-behind for a XAML-compiled page; the logout handler pushes a new LoginPage on top of it, so
 * back navigation can return here.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using EvraBex.ViewModels;

namespace EvraBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultatMatV2 : ContentPage
    {
        public ResultatMatV2()
        {
            InitializeComponent();
        }
        private async void LogoutMenuItem_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LoginPage());
        }

    }
}
