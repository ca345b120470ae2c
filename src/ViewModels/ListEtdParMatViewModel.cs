/*
 * Drives a three-step cascade of pickers. Setting Selection reloads the class list CL and clears
 * everything below it. Choosing SelectedCL loads the PLE list for that class and clears ListEtd.
 * Choosing SelectedMat loads the results list for the chosen class and subject. Each loader is
 * async void and shares one IsBusy flag, reading the access token and session from Settings.
 * Because the Selection setter nulls the lower selections, a new search never shows results from a
 * previous class.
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
    public class ListEtdParMatViewModel : INotifyPropertyChanged
    {
        IList<ResultatMat> _ListEtd;
        IList<PLEModel> _PLE;
        List<ClasseModel> _CL;

        /// <summary>
        /// Public field that backs SelectedCL. Assigning it directly skips the PLE reload and the
        /// change notification.
        /// </summary>
        public ClasseModel _SelectedCL;
        public PLEModel _SelectedMat;

        bool busy = false;



        public PLEModel SelectedMat
        {
            get { return _SelectedMat; }
            set
            {
              
                _SelectedMat = value;

                // Uses the currently selected class. If none is selected, ChargerListEtd hits the
                // null class inside its try, and the catch leaves ListEtd null.
                if (_SelectedMat != null)
                { ChargerListEtd(_SelectedCL, _SelectedMat.CodeMat, Convert.ToString(selection)); }

       

                OnPropertyChanged("SelectedMat");


            }
        }
        public ClasseModel SelectedCL
        {
            get { return _SelectedCL; }
            set
            {
              
                _SelectedCL = value;

                if (_SelectedCL != null)
                {

                    // PLE and ListEtd are cleared right away. ChargerPLE only assigns PLE after
                    // its await, so the old subject list and results disappear before the new ones
                    // arrive.
                    PLE = null;
                    ChargerPLE(_SelectedCL.OtionCL, _SelectedCL.Niv, Convert.ToString(selection), _SelectedCL.CodeClasse);
                    ListEtd = null;

                }

                OnPropertyChanged("SelectedCL");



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

        public IList<ResultatMat> ListEtd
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

        string groupName;

        public string GroupName
        {
            get { return groupName; }
            set { groupName = value; OnPropertyChanged("GroupName"); }
        }

        object selection;

        public object Selection
        {
            get { return selection; }
            set
            {

                // The later resets go through the public setters. SelectedCL = null and
                // SelectedMat = null take their null branches, so they only raise notifications
                // and start no further loads.
                if (selection != value)
                {


                    selection = value;
                    // Runs synchronously up to its first await and then returns. The reset lines
                    // below therefore execute while the class request is still in flight.
                    ChargerCL(2, Convert.ToString(selection));
                    SelectedCL = null;
                    PLE = null;
                    SelectedMat = null;
                    ListEtd = null;



                }

                OnPropertyChanged("Selection");


            }
        }



        readonly ApiServices _apiServices = new ApiServices();

        /// <summary>
        /// Sets CL wholesale from the service. Any exception here escapes the async void method,
        /// because this loader has no try block.
        /// </summary>
        public async void ChargerCL(int Mode, string selection)
        {
            string token = Settings.AccessToken;

            IsBusy = true;

            //Mode 2 : Recherche CL par Motclé

            CL = await _apiServices.GetListCL(token, 2, "%", "%", selection);

            IsBusy = false;

        }


        /// <summary>
        /// A failure only clears IsBusy. PLE keeps the null that SelectedCL assigned before the
        /// call.
        /// </summary>
        public async void ChargerPLE(string Opt, string Niv, string selection, string CL)
        {
            try
            {


                IsBusy = true;
                string token = Settings.AccessToken;

                PLE = await _apiServices.GetPLE(token, 2, Opt, Niv, selection, CL);

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// Builds the results query from the class's option, level and code plus the subject code.
        /// On any exception it clears both IsBusy and ListEtd.
        /// </summary>
        public async void ChargerListEtd(ClasseModel CL, string CdMat, string selection)
        {
            try
            {
                IsBusy = true;

                int Md;

                string token = Settings.AccessToken;

                if (Settings.Role == "Etudiant") { Md = 3; }
                else { Md = 3; }

                // Passes the Settings session together with the Selection text converted by the
                // caller, so the same class and subject give different results under a different
                // search selection.
                ListEtd = await _apiServices.GetResultatMat(Md, token, "%", CL.OtionCL, CL.Niv, CL.CodeClasse, CdMat, Settings.NSes, selection);

                IsBusy = false;
            }
            catch (Exception ex) { IsBusy = false; ListEtd = null; }



        }

        public ICommand LogoutCommand
        {
            get
            {
               // Clears the shared credentials and navigates away. The picker state in this
               // instance is left untouched.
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
