/*
 * Lets the user pick an option and see its PLE list. ChargerOption fills Options from the service.
 * Setting SelectedOpt immediately calls ChargerPLE, which requests PLE for that option with "%"
 * for the remaining filters. Both loaders read the token from Settings and share IsBusy.
 * LogoutCommand clears the stored credentials and navigates to the login route.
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
    public class OptionsViewModel : INotifyPropertyChanged
    {
        IList<PLEModel> _PLE;
        List<string> _Options;

        /// <summary>
        /// Public field behind SelectedOpt. Writing it directly skips the PLE request.
        /// </summary>
        public string _SelectedOpt;

        bool busy = false;



        public string SelectedOpt
        {
            get { return _SelectedOpt; }
            set
            {     
                    _SelectedOpt = value;

                    // There is no null or equality check here, so re-selecting the same option or
                    // clearing the picker still starts a PLE request with that value.
                    ChargerPLE(_SelectedOpt);


                    OnPropertyChanged("SelectedOpt");



            }
        }





        public IList<PLEModel> PLE
        {
            get { return _PLE; }
            set
            {
                _PLE = value;
                OnPropertyChanged("PLE");
            }
        }


        public List<string> Options
        {
            get { return _Options; }
            set
            {
                _Options = value;
                OnPropertyChanged("Options");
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
        /// Always sends "1" to the service whatever Mode holds. Exceptions escape this async void
        /// method because it has no try block.
        /// </summary>
        public async void ChargerOption(string Mode)
        {
            string token = Settings.AccessToken;

            IsBusy = true;

            Options = await _apiServices.GetOptions(token, "1");

            IsBusy = false;

        }

        public async void ChargerPLE(string Opt)
        {
            try
            {


                IsBusy = true;
                string token = Settings.AccessToken;

                // Mode 1 with only the option set. The other three positions are "%".
                PLE = await _apiServices.GetPLE(token, 1, Opt, "%", "%", "%");

                IsBusy = false;
            }
            catch (Exception ex)
            { IsBusy = false; PLE = null; }
            

        }





        public ICommand LogoutCommand
        {
            get
            {
               // Each get returns a new Command. Clearing Settings ends the session for every view
               // model that reads the token.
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
