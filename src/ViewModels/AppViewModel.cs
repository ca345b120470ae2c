/*
 * Holds app-wide menu-mode and role flags for views to bind to, and updates them through
 * MessagingCenter messages rather than direct calls. LoginViewModel sends "1" or "2" to choose a
 * menu mode, and sends a role name to set the matching role flag and mark the user as logged in.
 * AppShell sends a reset message that clears all six flags. SelectEmploi reads the stored role
 * from Settings, writes timetable parameters into the shared service, then navigates to the Emploi
 * route.
 */
using EvraBex.Abstract;
using EvraBex.Helpers;
using EvraBex.Interfaces;
using System;
using Microsoft.Maui.Controls;
namespace EvraBex.ViewModels
{
    public class AppViewModel : BaseViewModel
    {
        public readonly ILocalNotificationsService localNotificationsService;
        bool modeMenu1;
        public bool ModeMenu1 { get => modeMenu1; set => SetProperty(ref modeMenu1, value); }

        bool modeMenu2;
        public bool ModeMenu2 { get => modeMenu2; set => SetProperty(ref modeMenu2, value); }

        bool isTeacher;
        public bool IsTeacher { get => isTeacher; set => SetProperty(ref isTeacher, value); }

        bool isStudent;
        public bool IsStudent { get => isStudent; set => SetProperty(ref isStudent, value); }

        bool isAdmin;
        public bool IsAdmin { get => isAdmin; set => SetProperty(ref isAdmin, value); }

        bool isLogged;
        public bool IsLogged { get => isLogged; set => SetProperty(ref isLogged, value); }
        /// <summary>
        /// Shared store used to hand navigation parameters to the Emploi page.
        /// </summary>
        private ISharedService _SharedService;

        public AppViewModel(ISharedService sharedService)
        {
            _SharedService = sharedService;
            // Each handler sets every flag in its group, so after a "1" or "2" message exactly one
            // menu mode is true. Only messages sent by a LoginViewModel reach these handlers.
            MessagingCenter.Subscribe<LoginViewModel>(this, "1", (LoginViewModel sender) =>
            {
                ModeMenu1 = true;
                ModeMenu2 = false;
            });
            MessagingCenter.Subscribe<LoginViewModel>(this, "2", (LoginViewModel sender) =>
            {
                ModeMenu1 = false;
                ModeMenu2 = true;
            });


            // Role messages leave the menu-mode flags as they are, so menu mode and role are set
            // by separate messages.
            MessagingCenter.Subscribe<LoginViewModel>(this, "Student", (LoginViewModel sender) =>
            {
                IsStudent = true;
                IsTeacher = false;
                IsAdmin = false;
                IsLogged = true;

            });

            MessagingCenter.Subscribe<LoginViewModel>(this, "Teacher", (LoginViewModel sender) =>
            {
                IsStudent = false;
                IsTeacher = true;
                IsAdmin = false;
                IsLogged = true;
            });

            MessagingCenter.Subscribe<LoginViewModel>(this, "Admin", (LoginViewModel sender) =>
            {
                IsStudent = false;
                IsTeacher = false;
                IsAdmin = true;
                IsLogged = true;
            });

            // The reset is subscribed for AppShell senders and clears the menu modes as well as
            // the roles.
            MessagingCenter.Subscribe<AppShell>(this, "Néant", (AppShell sender) =>
            {
                IsStudent = false;
                IsTeacher = false;
                IsAdmin = false;
                ModeMenu1 = false;
                ModeMenu2 = false;
                IsLogged = false;
            });


        }
        /// <summary>
        /// Roles other than "Student" and "Teacher", such as "Admin", match neither branch, so
        /// nothing is stored and no navigation happens.
        /// </summary>
        public void SelectEmploi()
        {
            if (Settings.Role == "Student")
            {
                // Both keys are added before GoToAsync is called.
                _SharedService.Add("TypeEmploi", "ClasseSes");
                _SharedService.Add("SelectedClasse", Settings.CDClasse);
                Shell.Current.GoToAsync(nameof(EvraBex.Views.Emploi));
            }
            else if (Settings.Role == "Teacher")
            {
                _SharedService.Add("TypeEmploi", "ProfSes");
                _SharedService.Add("SelectedProf", Settings.UserName);
                Shell.Current.GoToAsync(nameof(EvraBex.Views.Emploi));
            }
        }
    }
}
