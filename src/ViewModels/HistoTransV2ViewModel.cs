/*
 * Loads transcript records for a matricule and exposes them both as a flat list and grouped by
 * AnnUniv for a grouped list view. ChargerTrans reads the stored token and session from Settings,
 * awaits the service, and then either shows a login alert when the result is null or fills
 * ItemsCount and GroupedData. IsBusy is set for the whole call. LogoutCommand clears the stored
 * credentials and switches to the login route.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using EvraBex.Models;
using EvraBex.Services;
using EvraBex.Views;

using EvraBex.Helpers;

namespace EvraBex.ViewModels
{
    public class HistoTransV2ViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for Trans. It holds the raw service result from which ItemsCount and
        /// GroupedData are derived on each load.
        /// </summary>
        IList<Transcript> _Trans;

        public List<ObservableGroupCollection<string, Transcript>> _GroupedData;

        public List<ObservableGroupCollection<string, Transcript>> GroupedData
        {
            get { return _GroupedData; }
            set
            {
                _GroupedData = value;
                OnPropertyChanged("GroupedData");
            }
        }

        public int _ItemsCount;

        public int ItemsCount
        {
            get { return _ItemsCount; }
            private set
            {
                _ItemsCount = value;
                OnPropertyChanged("ItemsCount");
            }
        }

        bool busy = false;

        public bool IsBusy
        {
            get { return busy; }

            set
            {
                // Equal values are ignored, so repeated true or false sets during a load raise no
                // extra change events for bound activity indicators.
                if (busy == value)
                    return;

                busy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public IList<Transcript> Trans
        {
            get { return _Trans; }
            private set
            {

                _Trans = value;
                OnPropertyChanged("Trans");
            }
        }


        readonly ApiServices _apiServices = new ApiServices();

        /// <summary>
        /// Declared async void, so it returns to the caller at the first await, and callers can
        /// neither await it nor catch exceptions thrown after that point.
        /// </summary>
        public async void ChargerTrans(string Matricule, string Role, string Mode)
        {
            string token = Settings.AccessToken;

            IsBusy = true;

            Trans = await _apiServices.GetTrancript(token, Matricule, Settings.NSes, Mode);



            // On a null result the method returns early, so GroupedData and ItemsCount keep
            // whatever an earlier successful call left in them.
            if (Trans == null)
            {
                await Application.Current.MainPage.DisplayAlert("Erreur Login", "Veuillez se connecter (Login)!", "OK");
                IsBusy = false;
                return;
            }
            else
            {
                ItemsCount = Trans.Count;



                // Sorting before grouping puts the groups in ascending AnnUniv order. For example,
                // records with years B, A, B give two groups, A then B, and the B group holds both
                // B records in their original order.
                GroupedData = Trans.OrderBy(p => p.AnnUniv).GroupBy(p => p.AnnUniv).Select(p => new ObservableGroupCollection<string, Transcript>(p)).ToList();




            }




            IsBusy = false;
        }


        public ICommand LogoutCommand
        {
            get
            {
               // A new Command is built on every get. Clearing the user name and password here
               // means the next LoginViewModel starts with empty fields. The "//" absolute route
               // replaces the shell stack instead of pushing onto it.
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

            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

         }
    }
