/*
 * Searches students by matricule and name through `ApiServices.GetSearchEtd` and lists them in
 * `RsltSerarch`, with a count or expired-session note in `Message`. Each result row passes a
 * combined string as the command parameter. Its first character is a type code and the rest after
 * the second character is the matricule. `EditCommand` and `TranscriptCommand` split that string.
 * Both stop a student from opening another student's record, then navigate with the trimmed
 * matricule. `TranscriptCommand` also picks one of two transcript routes from the type code.
 */
using EvraBex;
using EvraBex.Helpers;
using EvraBex.Models;
using EvraBex.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace EvraBex.ViewModels
{
    public class SearchViewModel : INotifyPropertyChanged
    {
        #region Private Properties
        private List<SearchEtdModel> _RsltSearch;
        private readonly ApiServices _apiServices = new ApiServices();
        private string message;
        private bool busy;
        /// <summary>
        /// Returns the first character of the combined parameter. An empty string throws here.
        /// </summary>
        private string TypeMat(string don)
        {
           return (don.Substring(0, 1));
        }
        /// <summary>
        /// Drops the first two characters. For "2x12345 " this returns "12345 ", and callers trim
        /// the trailing space. A string shorter than two characters throws.
        /// </summary>
        private string Mat(string don)
        {
             return (don.Substring(2));
        }

        #endregion
        #region Properties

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
        public string Message
        {
            get => message;
            set
            {
                if (message == value)
                    return;

                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
        /// <summary>
        /// Notifies under the literal name "RsltSerarch", which bindings must use as written.
        /// </summary>
        public List<SearchEtdModel> RsltSerarch
        {
            get { return _RsltSearch; }
            set { 
                _RsltSearch = value;
                OnPropertyChanged("RsltSerarch");
            }
        }
        #endregion

        #region Binding Properties
        /// <summary>
        /// Search criteria bound from the view. They raise no notifications.
        /// </summary>
        public string SMatricule { get; set; }
        public string SNm { get; set; }
        #endregion
        #region Commands
        public ICommand SearchCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsBusy = true;
                    // The message is cleared before the request so an earlier count does not stay
                    // visible while searching.
                    Message = "";
                    RsltSerarch = await _apiServices.GetSearchEtd(Settings.AccessToken, SMatricule, SNm);

                    // A null list means the session is treated as expired. Otherwise the message
                    // is the count, for example "4: students found".
                    if (RsltSerarch == null)
                    {
                        Message = "Délai de connexion expirer,Veullez se reconnecter.";
                    }
                    else
                    {
                        Message = $"{RsltSerarch.Count}: students found";
                    }
                    IsBusy = false;
                });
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
        #region Commands
        public ICommand EditCommand
        {
            get
            {
                return new Command<string>((Matricule) =>
                {
                    // A "Student" may only open their own record: the trimmed matricule must equal
                    // the stored username. Other roles skip this check.
                    if (Settings.Role == "Student" && Mat(Matricule).TrimEnd() != Settings.UserName)
                    {
                       
                        Message = "You are not authorized to access this service";
                        return;
                    }
                    
                    // Uses an absolute route with the matricule and a fixed student role in the
                    // query.
                    Shell.Current.GoToAsync($"//UserInfo?Matricule={Mat(Matricule).TrimEnd()}&Role=Student");
                });
            }
        }
        public ICommand TranscriptCommand
        {
            get
            {
                return new Command<string>((Matricule) =>
                {
                    // The same self-only rule as `EditCommand` applies before any navigation.
                    if (Settings.Role=="Student" && Mat(Matricule).TrimEnd() != Settings.UserName)
                    {
                        Message = "You are not authorized to access this service";
                        return;
                    }
                    // Type code "2" leads to `HistoTransV2`; every other code leads to `BL`. Both
                    // are relative routes, pushed onto the current stack.
                    if (TypeMat(Matricule) == "2")
                        Shell.Current.GoToAsync($"HistoTransV2?Matricule={Mat(Matricule).TrimEnd()}&Role=Student");
                    else
                        Shell.Current.GoToAsync($"BL?Matricule={Mat(Matricule).TrimEnd()}&Role=Student");
                    
                });
            }
        }
        #endregion

    }
}
