/*
 * Loads the logged-in user's decision history from `ApiServices.GetHistoDec`, using the access
 * token and username kept in `Settings`. The list goes into `ResultatDecs` for display. A null
 * result is treated as a missing login and raises an alert. `LogoutCommand` clears the stored
 * credentials and returns to the login page.
 */
using EvraBex.Helpers;
using EvraBex.Models;
using EvraBex.Services;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace EvraBex.ViewModels
{
    public class ResultatDecHistoViewModel : INotifyPropertyChanged
    {
        #region Private Properties
        private List<DecModel> _ResultatDec;
        private readonly ApiServices _apiServices = new ApiServices();
        #endregion

        /// <summary>
        /// Every set notifies, so assigning a null or empty list also refreshes the view.
        /// </summary>
        public List<DecModel> ResultatDecs
        {
            get { return _ResultatDec; }
            set {
                _ResultatDec = value;
                OnPropertyChanged("ResultatDecs");
            }
        }
        private bool busy;


        public bool IsBusy
        {
            get { return busy; }
            set
            {
                if (busy == value)
                    return;

                busy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }
        public ICommand Get_ResultatDecHistoCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // The token is read at run time, so a login or logout between runs changes
                    // what is sent.
                    string token = Settings.AccessToken;
                    IsBusy = true;
                    ResultatDecs = await _apiServices.GetHistoDec(token, Settings.UserName);
                    IsBusy = false;
                    // Only a null list raises the login alert. An empty list is shown as no rows
                    // without any message.
                    if (ResultatDecs == null)
                    {
                        await Application.Current.MainPage.DisplayAlert("Erreur Login", "Veuillez se connecter (Login)!", "OK");
                        IsBusy = false;
                    }
                    ;
                });
            }
        }

        public ICommand LogoutCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Token, username and password are cleared before navigating, so the login
                    // page starts with no stored session.
                    Settings.AccessToken = string.Empty;
                    Settings.UserName = string.Empty;
                    Settings.Password = string.Empty;

                    // The "//" prefix makes this an absolute Shell route, which replaces the
                    // current navigation stack. The call is not awaited.
                    Shell.Current.GoToAsync($"//LoginPage");
                });
            }
        }
         #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #region OnPropertyChanged
        /// <summary>
        /// Callers in this class pass names explicitly, so `CallerMemberName` only fills in when
        /// the argument is omitted.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #endregion
    }
}
