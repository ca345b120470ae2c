/*
 * Drives a two-step password reset keyed by the `Matricule`. `SendEmailToken` asks the server to
 * email a token. `ResetPWCommand` then sends the new password, that token and the `Matricule` to
 * `ResetPWAsync`. Results appear only through `Message`, the one property that raises change
 * notifications. The reset outcome also updates or clears the password kept in `Settings`.
 */
using EvraBex.Helpers;
using EvraBex.Models;
using EvraBex.Services;
using Microsoft.Maui.Controls;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace EvraBex.ViewModels
{
    public class ResetPWViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the entry properties. Their setters raise no notifications, so they
        /// are filled from the view only.
        /// </summary>
        string  cpassword, tkemail, mat,password;
        private string message;

        private readonly ApiServices _apiServices = new ApiServices();

        #region Binding properties

        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        public string ConfirmPassword
        {
            get { return cpassword; }
            set { cpassword = value; }
        }
        public string TokenEmail
        {
            get { return tkemail; }
            set { tkemail = value; }
        }
        public string Matricule
        {
            get { return mat; }
            set { mat = value; }
        }
        /// <summary>
        /// Equal values are skipped, so only a changed text notifies the view.
        /// </summary>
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

        #endregion

        public ICommand ResetPWCommand
        {
            get
            {
                // Checks run in order: presence of all four fields, then matching passwords, then
                // the server call. Only the server call updates `Settings`.
                return new Command(async () =>
                {
                // All four fields are required here, including the emailed token.
                if (string.IsNullOrEmpty(ConfirmPassword) || string.IsNullOrEmpty(Matricule) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(TokenEmail))
                {
                    Message = "All fields are required.";
                }
                 else
                 if (ConfirmPassword != Password)
                 {
                    Message = "Erreur confirmation";
                 }
                 else
                 if (await _apiServices.ResetPWAsync(Password, TokenEmail, Matricule))
                 {
                        Settings.Password = Password;
                        Message = "Success :)";
                 }
                 else
                 {
                        // On failure the stored password is cleared, so the user has to sign in
                        // again.
                        Settings.Password = "";
                        Message = "Please Reconnect and try again :(";
                    }
                
                });
            }
        }
        public ICommand SendEmailToken
        {
            // A new `Command` is created on each read of this property.
            get => new Command(async() =>
            {
                // Only the `Matricule` is needed to request a token; the method stops here when it
                // is null or empty.
                if (string.IsNullOrEmpty(Matricule))
                {
                    Message = "Matricule Empty!";
                    return;
                }    
                // The two password fields are compared here as well. When they differ no mail is
                // requested, so two empty fields still pass.
                if (ConfirmPassword != Password)
                {
                    Message = "Erreur confirmation";
                }
                else
                if (await _apiServices.SendMailResetPWAsync(Matricule))
                {
                    Message = "Consult your EMAIL for the Token, it is only valid for 15 min";
                }
                else
                {
                    // A failed mail request also clears the stored password.
                    Settings.Password = "";
                    Message = "Please Reconnect and try again.";
                }


            });
            
        }



        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
