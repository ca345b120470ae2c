/*
 * Loads InsPdgModel records for the stored user through two commands that differ only in the mode
 * string sent to the service, "ISes" or "ITSes". Both commands write the same InsPdg property, so
 * the view always shows the result of whichever call finished last. A null result leads to a login
 * alert. IsBusy is raised for the duration of each call. LogoutCommand clears the stored
 * credentials and navigates to the login route.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;

using Microsoft.Maui.Controls;
using EvraBex.Models;
using EvraBex.Services;
using EvraBex.Views;
using EvraBex.Helpers;

using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EvraBex.ViewModels
{
    public class InsPdgViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Shared target of both load commands. Switching commands replaces the whole list rather
        /// than merging results.
        /// </summary>
        List<InsPdgModel> _InsPdg;


        bool busy = false;

        public bool IsBusy
        {
            get { return busy; }

            set
            {
                if (busy == value)
                    return;

                busy = value;
                OnPropertyChanged("IsBusy");
            }

        }


        public List<InsPdgModel> InsPdg
        {
            get { return _InsPdg; }
            set
            {
                _InsPdg = value;
                OnPropertyChanged("InsPdg");
            }
        }

        readonly ApiServices _apiServices = new ApiServices();

        /// <summary>
        /// Requests the "ISes" mode for the session in Settings.NSes and the user name stored at
        /// login.
        /// </summary>
        public ICommand Get_InsPdg
        {
            get
            {

                return new Command(async () =>

                            {


                                IsBusy = true;

                                string token = Settings.AccessToken;


                                InsPdg = await _apiServices.GetInsPdg(token,Settings.UserName,Settings.NSes,"ISes");

                                // Cleared before the null check, so the busy indicator is already
                                // off when the alert appears.
                                IsBusy = false;


                                // Only null triggers the login prompt. An empty list is accepted
                                // and bound as-is, which shows an empty view.
                                if (InsPdg == null)
                                {

                                    await Application.Current.MainPage.DisplayAlert("Erreur Login", "Veuillez se connecter (Login)!", "OK");
                                    IsBusy = false;
                                }



                            });
            }
        }

        /// <summary>
        /// Same flow as Get_InsPdg except for the "ITSes" mode. Because both commands share InsPdg
        /// and IsBusy, starting one while the other is pending lets the first to return clear
        /// IsBusy while the other is still loading.
        /// </summary>
        public ICommand Get_InsPdgHisto
        {
            get
            {

                return new Command(async () =>

                            {


                                IsBusy = true;

                                string token = Settings.AccessToken;


                                // The earlier list stays bound until this await completes, since
                                // InsPdg is not cleared before the request.
                                InsPdg = await _apiServices.GetInsPdg(token,Settings.UserName,Settings.NSes, "ITSes");

                                IsBusy = false;
                                

                                if (InsPdg == null)
                                {

                                    await Application.Current.MainPage.DisplayAlert("Erreur Login", "Veuillez se connecter (Login)!", "OK");
                                    IsBusy = false;
                                }





                            });
            }
        }

        public ICommand LogoutCommand
        {
            get
            {
               // Returns a fresh Command on every get. Clearing Settings here affects every view
               // model that reads the token, not just this one.
               return new Command(() =>

                            {


                                Settings.AccessToken = string.Empty;
                               Settings.UserName = string.Empty;
                                Settings.Password = string.Empty;
                                Shell.Current.GoToAsync("//LoginPage");



                            });

            }
        }

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Raised with this instance as sender. A null name would tell bindings that all
            /// properties changed, but every setter here passes its own name.
            /// </summary>
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
