/*
 * Fetches InsAdmModel records for the user stored in Settings and exposes them as InsAdm for
 * binding. Get_InsAdmCommand passes the stored token, user name, session and TypeEtbls to the
 * service. It clears IsBusy once the call returns and shows a login alert when the result is null.
 * LogoutCommand wipes the stored credentials and returns to the login route.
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
    public class InsAdmViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Holds the last service result. It stays null until the command has run, and it is set
        /// back to null if the service returns null.
        /// </summary>
        List<InsAdmModel> _InsAdm;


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


        public List<InsAdmModel> InsAdm
        {
            get { return _InsAdm; }
            set
            {
                _InsAdm = value;
                OnPropertyChanged("InsAdm");
            }
        }

        readonly ApiServices _apiServices = new ApiServices();

        public ICommand Get_InsAdmCommand
        {
            get
            {

                // The Command wraps an async lambda, so Execute returns at the first await and the
                // rest runs later on the captured context.
                return new Command(async () =>

                            {


                                IsBusy = true;

                                string token = Settings.AccessToken;


                                // Settings.UserName is the value LoginViewModel stores after a
                                // successful login, so this only identifies the right user once a
                                // login has succeeded.
                                InsAdm = await _apiServices.GetInsAdm(token,Settings.UserName,Settings.NSes,Settings.TypeEtbls);


                                // IsBusy is cleared before the null check, so the indicator stops
                                // while the alert is showing. The reset inside the branch raises
                                // no event because the setter skips equal values.
                                IsBusy = false;

                                

                                if (InsAdm == null)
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
               // Logout clears the token, user name and password together. Any later load then
               // sends an empty token until the user logs in again.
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
        /// CallerMemberName supplies the name only when no argument is given. The setters here pass
        /// explicit strings, which must match the property names for bindings to refresh.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
