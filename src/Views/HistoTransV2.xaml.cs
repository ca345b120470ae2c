/*
 * Page that binds to a HistoTransV2ViewModel and asks it to load entries through ChargerTrans each
 * time it appears. Shell navigation can supply Matricule and Role as query parameters, and without
 * a Matricule the page uses the values stored in Settings.
 */
using EvraBex.Helpers;
using EvraBex.Models;
using EvraBex.ViewModels;
using System;
using System.Net.Http;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace EvraBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Matricule), "Matricule")]
    [QueryProperty(nameof(Role), "Role")]
    public partial class HistoTransV2 : ContentPage
    {
        HistoTransV2ViewModel vm;
        public string _Matricule;
        public string Matricule
        {
            get => _Matricule;
            // The Matricule query value may arrive URL-encoded, so it is unescaped before being
            // stored.
            set => _Matricule = Uri.UnescapeDataString(value);
        }

        public string _Role;
        public string Role
        {
            get => _Role;
            set => _Role = value;
        }
		public HistoTransV2 ()
		{
			InitializeComponent ();
             vm = new HistoTransV2ViewModel();
            this.BindingContext = vm;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (vm != null)
            {
                // A null Matricule means no query value was passed, so the stored Settings user
                // name and role are used and any Role value is ignored.
                if(Matricule == null)
                {
                    vm.ChargerTrans(Settings.UserName, Settings.Role, "0");
                }else
                {
                    vm.ChargerTrans(Matricule,Role, "0");
                }
            }
        }

        private async void LogoutMenuItem_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new LoginPage());
        }
    }
}
