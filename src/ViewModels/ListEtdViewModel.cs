/*
 * Lists students by class. ChargerCL fills CL with every class from the service. Setting
 * SelectedCL then triggers ChargerListEtd with that class's code, which replaces ListEtd. Both
 * loaders read the token from Settings and toggle one shared IsBusy flag. LogoutCommand clears the
 * stored credentials and returns to the login route.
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
    public class ListEtdViewModel : INotifyPropertyChanged
    {
        IList<SearchEtdModel> _ListEtd;
        List<ClasseModel> _CL;



        /// <summary>
        /// Public field behind SelectedCL. Writing it directly bypasses the student reload and the
        /// change notification.
        /// </summary>
        public ClasseModel _SelectedCL;

        bool busy = false;



        public ClasseModel SelectedCL
        {
            get { return _SelectedCL; }
            set
            {
                {
                    _SelectedCL = value;

                    // A null selection raises only the notification, and the list stays as it was.
                    if (_SelectedCL != null)
                    { ChargerListEtd(_SelectedCL.CodeClasse); }




                }



                OnPropertyChanged("SelectedCL");



            }
        }





        public IList<SearchEtdModel> ListEtd
        {
            get { return _ListEtd; }
            set
            {
                _ListEtd = value;
                OnPropertyChanged("ListEtd");
            }
        }


        public List<ClasseModel> CL
        {
            get { return _CL; }
            set
            {
                _CL = value;
                OnPropertyChanged("CL");
            }
        }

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


        readonly ApiServices _apiServices = new ApiServices();

        /// <summary>
        /// Always requests the full class list with "%" in each filter position. Nothing in this
        /// class calls it, so CL stays null until the page invokes it.
        /// </summary>
        public async void ChargerCL(int Mode)
        {
            string token = Settings.AccessToken;

            IsBusy = true;

            //Mode 1 : Liste des Classes

            CL = await _apiServices.GetListCL(token, 1, "%", "%", "%");

            IsBusy = false;

        }

        /// <summary>
        /// The parameter is a class code, not a ClasseModel. It is forwarded unchanged with service
        /// mode 1.
        /// </summary>
        public async void ChargerListEtd(string CL)
        {
            // Any exception clears IsBusy and empties ListEtd, so a failed load never leaves the
            // previous class's entries on screen.
            try
            {
                IsBusy = true;
                string token = Settings.AccessToken;

                ListEtd = await _apiServices.GetListEtd(token, 1, CL);

                IsBusy = false;
            }
            catch (Exception ex) { IsBusy = false; ListEtd = null; }



        }




        public ICommand LogoutCommand
        {
            get
            {
               // A new Command is made on each get. Clearing Settings logs out every view model
               // that reads the token.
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
