/*
 * Shows a transcript for the stored user and session, filtered by term. Setting `SelectedSes`,
 * typically from a picker, starts `ChargerTrans`. That method turns the term label into a code and
 * fetches rows through `ApiServices.GetTrancript`. It then copies the summary figures from the
 * first row into the bound GPA and credit properties. When there are no rows, those figures are
 * reset to zero and the decision text to empty. Failures and null replies produce an alert.
 */
using EvraBex;
using EvraBex.Helpers;
using EvraBex.Models;
using EvraBex.Services;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace EvraBex.ViewModels
{
    public class TranscriptViewModel : INotifyPropertyChanged
    {
        #region Private Properties
        private IList<Transcript> _Trans;
        private readonly ApiServices _apiServices = new ApiServices();
        /// <summary>
        /// Summary figures shown beside the list. They are filled only from the first transcript
        /// row, or set to zero.
        /// </summary>
        private double _SemesterGPA,_TCumRegistredCrd,_RegistredCrd, _TErndCrd,_TCumErndCrd,_CumGPA,_AcdYGPA; private string _DEc;
        /// <summary>
        /// Writing this public field directly stores the term without loading anything; only the
        /// property setter triggers a load.
        /// </summary>
        public string _SelectedSes;
        public string SelectedSes
        {
            get
            {
                return _SelectedSes;
            }
            set
            {
                _SelectedSes = value;
                // `ChargerTrans` is async void and the setter does not wait for it. The transcript
                // and figures arrive after the setter has returned and notified.
                ChargerTrans(_SelectedSes);
                OnPropertyChanged(nameof(SelectedSes));
            }
        }
        #endregion  
        #region Binding Properties
        public IList<Transcript> Trans
        {
            get { return _Trans; }
            set { 
                _Trans = value;
                    OnPropertyChanged("Trans");
            }
        }
        /// <summary>
        /// Each summary property notifies on every set, so resetting to zero also refreshes the
        /// view.
        /// </summary>
        public double SemesterGPA
        {
            get { return _SemesterGPA; }
            set
            {
                _SemesterGPA = value;
                OnPropertyChanged("SemesterGPA");
            }
        }
       
        public double RegistredCrd
        {
            get 
            { return _RegistredCrd; }
            set
            {
                _RegistredCrd= value;
                OnPropertyChanged("RegistredCrd");
            }
        }
        public double TCumRegistredCrd
        {
            get { return _TCumRegistredCrd; }
            set
            {
                _TCumRegistredCrd = value;
                OnPropertyChanged("TCumRegistredCrd");
            }
        }
        public double TErndCrd
        {
            get { return _TErndCrd; }
            set
            {
                _TErndCrd = value;
                OnPropertyChanged("TErndCrd");
            }
        }
        public double TCumErndCrd
        {
            get { return _TCumErndCrd; }
            set
            {
                _TCumErndCrd = value;
                OnPropertyChanged("TCumErndCrd");
            }
        }
        public double CumGPA
        {
            get { return _CumGPA; }
            set
            {
                _CumGPA= value;
                OnPropertyChanged("CumGPA");
            }
        }
        public double AcdYGPA
        {
            get { return _AcdYGPA; }
            set
            {
                _AcdYGPA= value;
                OnPropertyChanged("AcdYGPA");
            }
        }
        public string DEc
        {
            get { return _DEc; }
            set
            {
                _DEc = value;
                OnPropertyChanged("DEc");
            }
        }
        #endregion
        #region Charger Transcript
        /// <summary>
        /// Async void, so callers cannot await it or see its exceptions. The catch below turns
        /// every error into an alert.
        /// </summary>
        public async void ChargerTrans(string Mode)
        {
            string M="";
            try
            {
                // Maps "Semester 1" to "1", "Semester 2" to "2" and "Summer" to "3". Any other
                // label, including null, leaves `M` empty.
                switch (Mode)
                {
                    case "Semester 1":
                        M = "1";
                        break;
                    case "Semester 2":
                        M = "2";
                        break;
                    case "Summer":
                        M = "3";
                        break;
                }
                string token = Settings.AccessToken;
                // Uses the stored token, username and session, so the term code is the only input
                // this view model contributes.
                Trans = await _apiServices.GetTrancript(token, Settings.UserName, Settings.NSes, M);
                // A null reply alerts the user. The null-conditional check below then falls
                // through to the zeroing branch.
                if (Trans == null)
                {
                    await Application.Current.MainPage.DisplayAlert("...", "Transcript not available", "OK");
                }

                // `Trans?.Count > 0` is false for both null and empty lists. Either way the
                // figures are cleared rather than left from a previous term.
                if (Trans?.Count > 0)
                {
                    // The totals are taken from row 0 only, since each row is expected to carry
                    // the same semester figures. For example, a first row with a `SemesterGPA` of
                    // 3.2 shows 3.2 regardless of later rows.
                    SemesterGPA = Trans[0].SemesterGPA;
                    TCumRegistredCrd = Trans[0].TCumRegistredCrd;
                    TErndCrd = Trans[0].TErndCrd;
                    TCumErndCrd = Trans[0].TCumErndCrd;
                    CumGPA = Trans[0].CumGPA;
                    AcdYGPA = Trans[0].AcdYGPA;
                    DEc = Trans[0].Dec;
                    RegistredCrd = Trans[0].RegistredCrd;
                }
                else
                {
                    SemesterGPA = 0;
                    TCumRegistredCrd = 0;
                    TErndCrd = 0;
                    TCumErndCrd = 0;
                    CumGPA = 0;
                    AcdYGPA = 0;
                    DEc = "";
                    RegistredCrd = 0;
                }
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("..", "Transcript not available", "OK");
            }
        }
        #endregion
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
