/*
 * Hosts the app's shell navigation: the constructor takes an AppViewModel from ServiceHelper as
 * the binding context and registers named routes for the pages. The menu handlers then navigate by
 * those route names or hand work to the view model. Logging out clears stored credentials before
 * showing the login page. Every handler catches and discards exceptions, so a failed navigation
 * leaves the user on the current page.
 */
using EvraBex.ViewModels;
using EvraBex.Views;
using System.Timers;
using EvraBex.Helpers;
using System;
using System.Net.Http;

namespace EvraBex
{
    public partial class AppShell : Shell
    {
        /// <summary>
        /// Set once in the constructor and later used by OnMenuEmploiClicked, so it must be
        /// assigned before any menu click.
        /// </summary>
        AppViewModel vm;
        public AppShell()
        {
            InitializeComponent();
            vm = ServiceHelper.GetService<AppViewModel>();
            BindingContext = vm;
            // These names must match the strings passed to GoToAsync below, such as "LoginPage"
            // and "AboutPage". A name that is not registered makes GoToAsync throw, which the
            // handlers silently swallow.
            Routing.RegisterRoute("LoginPage", typeof(LoginPage));
            Routing.RegisterRoute("UserInfo", typeof(UserInfo));
            Routing.RegisterRoute("HistoTransV2", typeof(HistoTransV2));
            Routing.RegisterRoute("RegisterPhoto", typeof(RegisterPhoto));
            Routing.RegisterRoute("AboutPage", typeof(AboutPage));
            Routing.RegisterRoute("BL", typeof(BL));
            Routing.RegisterRoute("Emploi", typeof(Emploi));
            Routing.RegisterRoute("ListeEtd", typeof(ListeEtd));
            Routing.RegisterRoute("ListEtdParMat", typeof(ListEtdParMat));
            Routing.RegisterRoute("SearchProf", typeof(SearchProf));
        }
        private async void OnMenuItemClicked(object sender, EventArgs e)
        {
            try
            {
                // MessagingCenter.Send calls subscribers synchronously, so they run while Settings
                // still hold the old user's values.
                MessagingCenter.Send(this, "Néant");
                // Clearing the user name, password and class code logs the user out before the
                // login page is shown.
                Settings.UserName = null;
                Settings.Password = null;
                Settings.CDClasse = null;
                await Current.GoToAsync("LoginPage");
            }
            catch (Exception E)
            {

            }

        }
        private async void OnMenuAboutClicked(object sender, EventArgs e)
        {
            try
            {
                await Current.GoToAsync("AboutPage");
            }
            catch (Exception E)
            {

            }

        }
        /// <summary>
        /// Nothing is awaited here, so SelectEmploi runs synchronously and any exception it throws
        /// is caught and discarded.
        /// </summary>
        async void OnMenuEmploiClicked(object sender, System.EventArgs e)
        {
            try
            {
                vm.SelectEmploi();
            }
            catch (Exception E)
            {

            }

        }

    }
}
