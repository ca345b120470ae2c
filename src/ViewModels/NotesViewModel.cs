/*
 * Loads NoteModel records for the stored user in two session modes, "SesP" and "SesC", each
 * through its own command that writes the shared NotesEtd list. After each call the command
 * distinguishes an empty result, reported as no notes available, from a null result, reported as a
 * login prompt. IsBusy is raised for the duration of the request. LogoutCommand clears the stored
 * credentials and switches to the login route.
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
    public class NotesViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Shared by both commands, so the view shows whichever session mode was loaded last.
        /// </summary>
        List<NoteModel> _NotesEtd;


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


        public List<NoteModel> NotesEtd
        {
            get { return _NotesEtd; }
            set
            {
                _NotesEtd = value;
                OnPropertyChanged("NotesEtd");
            }
        }

        readonly ApiServices _apiServices = new ApiServices();

        public ICommand Get_NotesCommand
        {
            get
            {

                // The async lambda makes Execute return at the first await. The checks below run
                // after the service reply arrives.
                return new Command(async () =>

                            {


                                IsBusy = true;

                                string token = Settings.AccessToken;


                                NotesEtd = await _apiServices.GetNotes(token, Settings.UserName,Settings.NSes,"SesP");


                                // Cleared before any alert is shown, so the busy indicator is
                                // never left on behind a dialog.
                                IsBusy = false;

                                // The empty check must come first and guard against null. An empty
                                // list gets the no-notes alert and returns before the null check.
                                if (NotesEtd != null && NotesEtd.Count == 0)
                                { await Application.Current.MainPage.DisplayAlert("Erreur Login", "Pas de Notes dîsponibles", "OK"); return; }

                                // Only a null result reaches this login prompt. A non-empty list
                                // shows no alert and stays bound.
                                if (NotesEtd == null)
                                { await Application.Current.MainPage.DisplayAlert("Erreur Login", "Veuillez se connecter (Login)!", "OK"); }





                            });
            }
        }

        /// <summary>
        /// Same flow as Get_NotesCommand with "SesC" in place of "SesP". Overlapping calls of the
        /// two commands both write NotesEtd and IsBusy.
        /// </summary>
        public ICommand Get_NotesCommand2
        {
            get
            {

                return new Command(async () =>

                            {


                                IsBusy = true;

                                string token = Settings.AccessToken;


                                NotesEtd = await _apiServices.GetNotes(token,Settings.UserName,Settings.NSes, "SesC");


                                IsBusy = false;

                                if(NotesEtd != null && NotesEtd.Count==0)
                                { await Application.Current.MainPage.DisplayAlert("Erreur Login", "Pas de Notes dîsponibles", "OK");return; }

                                if (NotesEtd == null)
                                { await Application.Current.MainPage.DisplayAlert("Erreur Login", "Veuillez se connecter (Login)!", "OK"); }





                            });
            }
        }






        public ICommand LogoutCommand
        {
            get
            {
               // Clears the token, user name and password kept in Settings. Later service calls
               // then send an empty token until the next login.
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
            /// Takes the explicit names passed by the setters. Those names must match the bound
            /// properties for the view to refresh.
            /// </summary>
            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
