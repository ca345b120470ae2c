/*
 * Collects a new user's registration details through data binding, checks them, and sends them
 * with an optional photo to `ApiServices.RegisterUserAsync`. `PickPhoto` and `TakePhoto` fill the
 * shared `FileImg` and the `Image` preview. A photo must therefore be chosen before registering if
 * it is to be uploaded. On success, the username, password and role go into `Settings`, and the
 * photo is saved again as a username-named file in the app data directory. On failure those
 * settings are cleared. `IsBusy` and `Message` carry progress and results back to the view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Input;
using Plugin.Media.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using EvraBex.Models;
using EvraBex.Helpers;
using EvraBex.Services;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using Microsoft.Maui.ApplicationModel;

namespace EvraBex.ViewModels
{
    public class RegisterViewModel : INotifyPropertyChanged
    {
        #region Private Properties

        /// <summary>
        /// Backing fields for the entry properties below. Their setters raise no `PropertyChanged`,
        /// so a value assigned from code does not refresh the view; only the view writes them.
        /// </summary>
        string username,  email, confirmpassword, cin, role;
        DateTime birth;
        private string message;
        /// <summary>
        /// Holds the photo chosen by `PickPhoto` or `TakePhoto`, and stays null until one of them
        /// succeeds. `RegisterCommand` uploads it, and saves a local copy only when it is not null.
        /// </summary>
        private MediaFile fileImg;
        private readonly ApiServices _apiServices = new ApiServices();
        private string filePath;
        private ImageSource _image;

        #endregion

        #region Binding properties

        public string Username
        {
            get { return username; }
            set { username= value; }
        }
        public string CIN
        {
            get { return cin; }
            set { cin= value; }
        }
        public DateTime DateNais
        {
            get { return birth; }
            set { birth = value; }
        }
        /// <summary>
        /// Must equal `ConfirmPassword` exactly (an ordinal string comparison) before a
        /// registration request is sent.
        /// </summary>
        public string Password
        {
            get; set;
        }
        public string ConfirmPassword {
            get { return confirmpassword; }
            set { confirmpassword= value; } 
        }
        public string EMail
        {
            get { return email; }
            set { email = value; }
        }
        public string Role
        {
            get { return role; }
            set { role = value; }
        }

        /// <summary>
        /// Raises a change on every set, even with the same value, unlike `Message` and `IsBusy`,
        /// which skip equal values.
        /// </summary>
        public ImageSource Image 
        {
            get => _image;
            set
            {
                _image = value;
                OnPropertyChanged(nameof(Image));
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Equal values are ignored, so setting the same text twice fires one notification.
        /// `RegisterCommand` resets this to "" first so each run reports afresh.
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
        public MediaFile FileImg
        {
            get => fileImg;
            set
            {
                if (fileImg == value)
                    return;

                fileImg = value;
                OnPropertyChanged(nameof(FileImg));
            }
        }
        private bool busy;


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

        #endregion

        #region Commands


        /// <summary>
        /// Command to call when Register button is clicked.
        /// </summary>
        public ICommand RegisterCommand
        {
            // Each read of this property builds a new `Command`. The action is async, and every
            // failure path ends by setting `Message` and clearing `IsBusy`.
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        IsBusy = true;
                        Message = "";
                        // Only `Username`, `CIN`, `Password` and `Role` are required. `EMail` may
                        // be null, and an untouched `DateNais` is sent as `default(DateTime)`.
                        if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(CIN) || string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(Role))
                        {
                            IsBusy = false;
                            Message = "All fields are required.";
                            return;
                        }
                        // Runs only after `Password` is known to be non-empty, so a null or empty
                        // `ConfirmPassword` always fails here.
                        if (ConfirmPassword != Password)
                        {
                            IsBusy = false;
                            Message = "Error Password Confirmation.";
                            return;
                        }
                        RegisterBindingModel model = new RegisterBindingModel
                        {
                            Username = Username,
                            CIN = CIN,
                            Password = Password,
                            Email= EMail,
                            Role = Role,
                            IdDevice = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id,
                            DateNais = DateNais,
                        };
                        // `Status` must be exactly "Success". Any other value takes the else
                        // branch and shows the server's `Message`. A thrown exception, including a
                        // null `rp`, lands in the catch.
                        ResponseModel rp = await _apiServices.RegisterUserAsync(model, FileImg);
                        if (rp.Status=="Success")
                        {
                            // Other view models read `Settings.UserName` when they query results,
                            // so a successful registration also acts as the stored identity.
                            Settings.UserName = Username;
                            Settings.Password = Password;
                            Settings.Role = Role;
                            if (FileImg != null)
                            {
                                // The whole photo is buffered in memory because `SaveImage` takes
                                // a byte array. `GetStream` reopens the file through the factory
                                // given to `MediaFile`.
                                using (var ms = new MemoryStream())
                                {
                                    using (var img = FileImg.GetStream())
                                        img.CopyTo(ms);
                                    // The file name is the username with each '/' turned into '-'.
                                    // For example "ab/12" becomes "ab-12.jpg", the same name
                                    // `PickPhoto` writes to.
                                    await PCLHelper.SaveImage(ms.ToArray(), Settings.UserName.Replace('/', '-') + ".jpg", FileSystem.Current.AppDataDirectory);
                                }
                            }


                            Message = "Success :)";
                            IsBusy = false;
                        }
                        else
                        {
                            // Clears any stored identity, so a rejected registration leaves no
                            // username, password or role behind.
                            Settings.UserName = "";
                            Settings.Password = "";
                            Settings.Role = "";
                            Message = rp.Message;
                            IsBusy = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception is reported as its own message text rather than as a
                        // server response.
                        IsBusy = false;
                        Message = ex.Message;
                    }
                });
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so a subscriber leaving between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        

        /// <summary>
        /// PickPhoto Command Interface method to Pick Photo from Storage
        /// </summary>
        public ICommand PickPhoto
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        // The capture-support flag also gates picking from storage. When it is
                        // false, only the alert below is shown.
                        if (MediaPicker.Default.IsCaptureSupported)
                        {
                            // This local shadows the `FileImg` property, which is why the property
                            // is reached through `this.` on the next step.
                            FileResult FileImg = await MediaPicker.Default.PickPhotoAsync();
                            if (FileImg == null)
                                return;
                            // The stream factory reopens the file at `FullPath` on each request,
                            // so that file must still exist when `RegisterCommand` later reads it.
                            this.FileImg = new MediaFile(FileImg.FullPath, () => File.OpenRead(FileImg.FullPath));

                            // Needs `Username` to be set. With a null `Username` this throws, the
                            // catch shows the photo error, and `FileImg` has already been
                            // assigned.
                            var localFilePath = Path.Combine(FileSystem.AppDataDirectory, Username.Replace('/', '-') + ".jpg");
                            using (var sourceStream = await FileImg.OpenReadAsync())
                                using (FileStream localFileStream = File.OpenWrite(localFilePath))
                                {
                                    await sourceStream.CopyToAsync(localFileStream);

                                    if (FileImg != null)
                                    {
                                        IsBusy = true;
                                        // The preview reads the originally picked path, not the
                                        // copy just written to app data.
                                        Image = ImageSource.FromStream(() => File.OpenRead(FileImg.FullPath));
                                        IsBusy = false;
                                    }
                                }
                        }
                        else
                        {
                            await Shell.Current.DisplayAlert("No Suported", "Your device does currently support this functionality", "OK");
                        }
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;

                        await Application.Current.MainPage.DisplayAlert("Error",
                            "Could not get photo, please try again", "OK");
                    }
                });
            }

        }
        /// <summary>
        /// TakePhoto Command Interface method 
        /// </summary>
        public ICommand TakePhoto
        {

            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (MediaPicker.Default.IsCaptureSupported)
                        {
                            FileResult FileImg = await MediaPicker.Default.CapturePhotoAsync();

                            if (FileImg != null)
                            {
                                this.FileImg = new MediaFile(FileImg.FullPath, () => File.OpenRead(FileImg.FullPath));
                                // Unlike `PickPhoto`, the copy goes to the cache directory under
                                // the captured file's own name, not a username-based one.
                                var localFilePath = Path.Combine(FileSystem.CacheDirectory, FileImg.FileName);
                                IsBusy = true;
                                using (var sourceStream = await FileImg.OpenReadAsync())
                                using (var localFileStream = File.OpenWrite(localFilePath))
                                {
                                    await sourceStream.CopyToAsync(localFileStream);
                                    if (FileImg == null)
                                    {
                                        await Application.Current.MainPage.DisplayAlert("Error",
                            "Could not get image, please try again", "OK");
                                        return;
                                    }

                                    Image = ImageSource.FromStream(() => File.OpenRead(FileImg.FullPath));
                                }

                                


                            }
                        }
                        // Also reached when capture is unsupported; in that case nothing is shown
                        // to the user.
                        IsBusy = false;
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;

                        await Application.Current.MainPage.DisplayAlert("Error",
                            "Could not get image, please try again", "OK");
                    }
                });
            }
        }
        #endregion
    }

}
