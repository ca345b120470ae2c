/*
 * Handles sign-in. LoginCommand checks network access and required fields, then sends the user
 * name, password, device id and Constants.VersionApp to the service. A reply starting with "Error"
 * is shown as Message. Any other reply is stored as the access token together with the credentials
 * and device id. After a successful login, the command broadcasts two MessagingCenter messages and
 * navigates to UserInfo. The constructor pre-fills the fields from Settings and reads the device
 * id. IsBusy and Message are bound for feedback.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using EvraBex.Services;
using EvraBex.Views;

using EvraBex.Helpers;
using Microsoft.Maui.Networking;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;

namespace EvraBex.ViewModels
{
    public class LoginViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Filled once in the constructor and sent with each login attempt. It is saved to
        /// Settings.DeviceID only after a successful login.
        /// </summary>
        string IDDevice = "";
        string message;


        /// <summary>
        /// Plain auto-properties with no change notification, so values set in code after binding
        /// do not update the entry fields.
        /// </summary>
        public string Username { get; set; }
        public string Password { get; set; }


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

        public string Message
        {
            get { return message; }
            set
            {
                // Skipping equal values avoids a redundant notification. For example, when an
                // error text repeats, the label is not re-rendered.
                if (message == value)
                    return;
                message = value;
                OnPropertyChanged("Message");
            }
        }

        readonly ApiServices _apiServices = new ApiServices();

        public ICommand LoginCommand
        {
            get
            {
               return new Command(async () =>

                            {
                                try
                                {
                                    IsBusy = true;
                                    Message = "";
                                // Checked first, so with no internet the field check and the
                                // service call are both skipped and only this message is shown.
                                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                                {

                                    Message = "Vérifier la connexion INTERNET";

                                }    
                                else
                                if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password))
                                    Message = "All fields are required.";
                                else
                                {

                                        

                                    // The reply is either a token or a text beginning with
                                    // "Error". Both come back as a single string.
                                    var token = await _apiServices.LoginAsync(Username, Password,IDDevice,Constants.VersionApp);

                       


                                        // A reply shorter than five characters makes Substring
                                        // throw. The catch below then shows the exception text as
                                        // Message.
                                        if (token.Substring(0, 5) == "Error")
                                            Message = token;
                                        else
                                        {
                                            Settings.AccessToken = token;
                                            Settings.UserName = Username;
                                            Settings.Password = Password;
                                            Settings.DeviceID = IDDevice;
                                            Message = "Welcome";


                                            // The message names are the current values of
                                            // Settings.TypeEtbls and Settings.Role, so only
                                            // subscribers registered for LoginViewModel under
                                            // those exact strings receive them.
                                            MessagingCenter.Send(this, Settings.TypeEtbls);
                                            MessagingCenter.Send(this, Settings.Role); 
                                         
                                            // Passes the typed user name and the stored role as
                                            // query parameters to the absolute UserInfo route,
                                            // replacing the login page in the shell stack.
                                            await Shell.Current.GoToAsync("//UserInfo?Matricule=" + Username + "&Role=" + Settings.Role);



                                        }



                                        
                                    }
                                    // Reached on every path that throws nothing, including
                                    // validation failures and successful navigation.
                                    IsBusy = false;
                                }
                                catch (Exception ex)
                                {
                                    IsBusy = false;
                                    Message = ex.Message;
                                }

                            });
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied into a local before the null check, so a subscriber removed
            // between the check and the call cannot cause a null invocation.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

       

        /// <summary>
        /// Pre-fills the fields with the credentials saved at the last successful login. After a
        /// logout these are empty, because LogoutCommand clears them in Settings.
        /// </summary>
        public LoginViewModel()
        {
            Username = Settings.UserName;
            Password = Settings.Password;

            IDDevice = CrossDeviceInfo.Current.Id;

            IsBusy = false;
        }
    }
}
