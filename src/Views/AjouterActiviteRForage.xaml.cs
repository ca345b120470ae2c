/*
 * Code-behind for a page whose layout comes from its XAML, which is not compiled ahead of time;
 * its one handler opens a new LoginPage.
 */
using Microsoft.Maui.Controls;
using EvraBex.Views;
using Plugin.DeviceInfo;
using Plugin.Media;
using System;
using System.Linq;
using Newtonsoft.Json;
using EvraBex.ViewModels;
using EvraBex.Models;
using EvraBex.Platforms;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;


namespace EvraBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]

    public partial class AjouterActiviteRForage : ContentPage
    {
        public AjouterActiviteRForage()
        {
            InitializeComponent();


        }

        private async void LogoutMenuItem_Clicked(object sender, EventArgs e)
        {
            // PushAsync leaves this page beneath the login page on the navigation stack rather
            // than removing it.
            await Navigation.PushAsync(new LoginPage());
        }

    }
}
