/*
 * Loads per-subject results for the stored user and session from `ApiServices.GetResultatMat` into
 * `ResultatMats`, showing `IsBusy` while waiting. A null reply is treated as a missing login and
 * raises an alert.
 */
using System;
using EvraBex.Helpers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using EvraBex;
using EvraBex.Models;
using EvraBex.Services;

namespace EvraBex.ViewModels
{
    public class ResultatMatViewModel : INotifyPropertyChanged
    {
        #region Private Properties
        private List<ResultatMat> _ResultatMat;
        private readonly ApiServices _apiServices = new ApiServices();
        #endregion
        /// <summary>
        /// Skips equal values, so toggling to the current state raises no notification. It uses the
        /// `busy` field declared further down.
        /// </summary>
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
        /// <summary>
        /// Every set notifies the view, even when the same list is assigned again.
        /// </summary>
        public List<ResultatMat> ResultatMats
        {
            get { return _ResultatMat; }
            set { 
                _ResultatMat = value;
                OnPropertyChanged("ResultatMats");
            }
        }

        private bool busy;
        public ICommand Get_ResultatMatCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsBusy = true;
                    string token = Settings.AccessToken;
                    // Apart from the token, username and session from `Settings`, all arguments
                    // are fixed: the leading 1 and each "%".
                    ResultatMats = await _apiServices.GetResultatMat(1,token, Settings.UserName, "%", "%", "%", "%", Settings.NSes, "%");
                    IsBusy = false;
                    // Only a null list is treated as a login problem. An empty list shows nothing
                    // and gives no alert.
                    if (ResultatMats == null)
                    {
                        await Application.Current.MainPage.DisplayAlert("Erreur Login", "Veuillez se connecter (Login)!", "OK");
                        IsBusy = false;
                    }
                        ;
                });
            }
        }
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #region OnPropertyChanged
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #endregion


    }
}
