/*
 * Searches teachers by the two entry values `Nm` and `Pm` through `ApiServices.SearchProf`. It
 * shows the matches in `RsltSerarch` and a count, or an expired-session note, in `Message`.
 * `EditCommand` and `TranscriptCommand` receive a teacher's matricule as their command parameter.
 * `EditCommand` opens the user info route for that teacher. `TranscriptCommand` refuses a teacher
 * role looking at another teacher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using EvraBex;
using EvraBex.Models;
using EvraBex.Services;
using EvraBex.Helpers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace EvraBex.ViewModels
{
    public class SearchProfViewModel : INotifyPropertyChanged
    {
        #region Private Properties
        private List<ParamTeacherModel> _RsltSearch;
        private readonly ApiServices _apiServices = new ApiServices();
        private string message;
        private bool busy;


       #endregion
        #region Properties

        /// <summary>
        /// Equal values are skipped, so only real transitions notify the view.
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
        /// The property name is passed as the literal "RsltSerarch", which has to match the binding
        /// path.
        /// </summary>
        public List<ParamTeacherModel> RsltSerarch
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
        /// Plain auto-properties filled by the view; changing them from code does not refresh the
        /// entries.
        /// </summary>
        public string Nm { get; set; }
        public string Pm { get; set; }
        #endregion
        #region Commands
        public ICommand SearchCommand
        {
            get
            {
                return new Command(async () =>
                {
                    IsBusy = true;
                    // Clearing the message first means a stale count or error never shows during a
                    // new search.
                    Message = "";
                    RsltSerarch = await _apiServices.SearchProf(Settings.AccessToken, Nm, Pm);

                    // A null result is read as an expired session. For example, three matches give
                    // "3: teacher(s) found".
                    if (RsltSerarch == null)
                    {
                        Message = "Délai de connexion expirer,Veullez se reconnecter.";
                    }
                    else
                    {
                        Message = $"{RsltSerarch.Count}: teacher(s) found";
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
                // The parameter is the teacher's matricule. Trailing spaces are trimmed before it
                // goes into the route query, so "T01  " is sent as "T01". A null parameter throws
                // on `TrimEnd`.
                return new Command<string>((Matricule) =>
                {
                    Shell.Current.GoToAsync($"//UserInfo?Matricule={Matricule.TrimEnd()}&Role=Teacher");
                });
            }
        }
        public ICommand TranscriptCommand
        {
            get
            {
                return new Command<string>((Matricule) =>
                {
                    // Only the "Teacher" role is restricted, and only when the trimmed matricule
                    // differs from the stored username. Any other role passes this check.
                    if (Settings.Role == "Teacher" && Matricule.TrimEnd()!=Settings.UserName)
                    {
                        Message = "You are not authorized to access this service";
                        return;
                    }

                });
            }
        }
        #endregion

    }
}
