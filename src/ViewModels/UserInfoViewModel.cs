/*
 * Backs a user-profile screen. Charger fetches a user's profile through ApiServices using the
 * token and identity kept in Settings, then copies the first returned record into bindable
 * properties whose labels depend on the role. It also loads a locally cached photo into
 * AfficheIMG. When the profile is the signed-in user's own, Charger writes session values back
 * into Settings and enables editing. The photo commands download, pick or capture an image and
 * save its bytes as "<name>.jpg" in the app data directory, where Charger looks for it; picking
 * and capturing also upload the photo with the Matricule, CIN and Email that Charger filled in, so
 * Charger must have run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using EvraBex.Helpers;
using EvraBex.Models;
using EvraBex.Interfaces;
using Plugin.DeviceInfo;
using Plugin.Media.Abstractions;
using EvraBex.Services;
using Microsoft.Maui.Storage;
using Microsoft.Maui.Media;

namespace EvraBex.ViewModels
{
    public class UserInfoViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Used only by ShowNotification in this class.
        /// </summary>
        public readonly ILocalNotificationsService localNotificationsService;
        public ICommand ShowNotificationCommand { get; private set; }
        /// <summary>
        /// A single ApiServices instance per view model handles the profile fetch, the photo
        /// download and the profile update.
        /// </summary>
        readonly ApiServices _apiServices = new ApiServices();
        /// <summary>
        /// Full path of the last picked or captured photo, set by PickPhoto and TakePhoto.
        /// </summary>
        string filePath;

        /// <summary>
        /// Unlike the string properties below, this setter raises PropertyChanged on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        ImageSource _image;
        public ImageSource Image { get => _image; set { _image = value; OnPropertyChanged("Image"); } }

        MediaFile fileImg;

        /// <summary>
        /// Raises PropertyChanged only when the new value differs from the current one by ==, so
        /// assigning the same instance again is silent.
        /// </summary>
        public MediaFile FileImg
        {
            get { return fileImg; }
            set
            {
                if (fileImg == value)
                    return;
                fileImg = value;
                OnPropertyChanged("FileImg");
            }
        }
        /// <summary>
        /// Raw image bytes for the profile photo. Charger fills them from the cache,
        /// ShowPhotoCommand from base64 text, and PickPhoto and TakePhoto from the chosen file.
        /// They are null when there is no cached photo, and every assignment notifies.
        /// </summary>
        byte[] _AfficheIMG;
        public byte[] AfficheIMG { get => _AfficheIMG; set { _AfficheIMG = value; OnPropertyChanged("AfficheIMG"); } }
        string libInstitut = null;
        public string LibInstitut
        {
            get { return libInstitut; }
            set
            {
                if (libInstitut == value)
                    return;

                libInstitut = value;
                OnPropertyChanged("LibInstitut");
            }
        }
        string aliasInstitut = null;
        public string AliasInstitut
        {
            get { return aliasInstitut; }
            set
            {
                if (aliasInstitut == value)
                    return;

                aliasInstitut = value;
                OnPropertyChanged("AliasInstitut");
            }
        }

        /// <summary>
        /// For students this holds the level; for any other role Charger puts the department here,
        /// under the label in Lib2.
        /// </summary>
        string niveau = null;
        public string Niveau
        {
            get { return niveau; }
            set
            {
                if (niveau == value)
                    return;

                niveau = value;
                OnPropertyChanged("Niveau");
            }
        }
        string username = null;
        public string Username
        {
            get { return username; }
            set
            {
                if (username == value)
                    return;

                username = value;
                OnPropertyChanged("Username");
            }
        }

        string cin = null;
        public string CIN
        {
            get { return cin; }
            set
            {
                if (cin == value)
                    return;

                cin = value;
                OnPropertyChanged("CIN");
            }
        }
        string email = null;
        public string Email
        {
            get { return email; }
            set
            {
                if (email == value)
                    return;

                email = value;
                OnPropertyChanged("Email");
            }
        }
        /// <summary>
        /// Holds the speciality for students and the grade for other roles; Lib1 carries the
        /// matching label.
        /// </summary>
        string opt = null;
        public string Opt
        {
            get { return opt; }
            set
            {
                if (opt == value)
                    return;

                opt = value;
                OnPropertyChanged("Opt");
            }
        }
        /// <summary>
        /// Holds the group for students and the situation for other roles; Lib3 carries the
        /// matching label.
        /// </summary>
        string codeClasse = null;
        public string CodeClasse
        {
            get { return codeClasse; }
            set
            {
                if (codeClasse == value)
                    return;

                codeClasse = value;
                OnPropertyChanged("CodeClasse");
            }
        }
        /// <summary>
        /// Filled by Charger. ShowPhotoCommand uses it as the photo query value, and the upload
        /// commands send it, trimmed, as the Username.
        /// </summary>
        string matricule = null;
        public string Matricule
        {
            get { return matricule; }
            set
            {
                if (matricule == value)
                    return;

                matricule = value;
                OnPropertyChanged("Matricule");
            }
        }

        /// <summary>
        /// Shows the missing-email notice, an update result, or an empty string to clear the
        /// previous text.
        /// </summary>
        string message = null;
        public string Message
        {
            get { return message; }
            set
            {
                if (message == value)
                    return;

                message = value;
                OnPropertyChanged("Message");
            }
        }
        string grade = null;
        public string Grade
        {
            get { return grade; }
            set
            {
                if (grade == value)
                    return;

                grade = value;
                OnPropertyChanged("Grade");
            }
        }
        string dpt = null;
        public string Dpt
        {
            get { return dpt; }
            set
            {
                if (dpt == value)
                    return;

                dpt = value;
                OnPropertyChanged("Dpt");
            }
        }
        string situation = null;
        public string Situation
        {
            get { return situation; }
            set
            {
                if (situation == value)
                    return;

                situation = value;
                OnPropertyChanged("Situation");
            }
        }
        /// <summary>
        /// Label text for Opt: "Speciality" for students, "Grade" otherwise.
        /// </summary>
        string lib1 = null;
        public string Lib1
        {
            get { return lib1; }
            set
            {
                if (lib1 == value)
                    return;

                lib1 = value;
                OnPropertyChanged("Lib1");
            }
        }
        string lib2 = null;
        public string Lib2
        {
            get { return lib2; }
            set
            {
                if (lib2 == value)
                    return;

                lib2 = value;
                OnPropertyChanged("Lib2");
            }
        }
        string lib3 = null;
        public string Lib3
        {
            get { return lib3; }
            set
            {
                if (lib3 == value)
                    return;

                lib3 = value;
                OnPropertyChanged("Lib3");
            }
        }
        /// <summary>
        /// Set to true when an operation starts and reset on each completion and failure path.
        /// </summary>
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
        /// <summary>
        /// True only while the loaded profile belongs to Settings.UserName. It is set before the
        /// fetch, so it reflects the requested user even when the fetch then fails.
        /// </summary>
        bool isEnabled = false;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;

                isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        /// <summary>
        /// Each read builds a new Command that reloads the signed-in user's own profile and
        /// discards the returned list.
        /// </summary>
        public ICommand ActualiserCommand
        {
            get
            {
                return new Command(async () => await Charger(Settings.UserName, Settings.Role));
            }
        }
        /// <summary>
        /// Returns the fetched list, or null after sending the user to LoginPage when there is no
        /// record, the session has expired or any exception occurs. The two early failure paths
        /// leave the previously shown values in place.
        /// </summary>
        public async Task<List<ParamUserModel>> Charger(String User, String RoleUser)
        {
            IsBusy = true;
            // Example: with Settings.UserName "A1", Charger("B2", ...) disables editing, while
            // Charger("A1", ...) enables it.
            if (Settings.UserName != User)
                IsEnabled = false;
            else
                IsEnabled = true;
            List<ParamUserModel> LParmUser = new List<ParamUserModel>();
            try
            {
                LParmUser = await _apiServices.GetUserInfo(Settings.AccessToken, User, RoleUser);
                // Cleared as soon as the response arrives, before any alert or navigation.
                IsBusy = false;
                if (LParmUser == null || LParmUser.Count == 0)
                {
                    await App.Current.MainPage.DisplayAlert("Désolé", "vous n'êtes pas autorisé à accéder à ce profile", "OK");
                    await Shell.Current.GoToAsync("LoginPage");
                    return null;

                }
                // A first record whose Username is "Error" is the marker that the session token
                // has expired.
                if (LParmUser[0].Username == "Error")
                {
                    await App.Current.MainPage.DisplayAlert("Erreur Login", "Temps de connexion déppassé, Veuillez se reconnecter (Login)!", "OK");
                    await Shell.Current.GoToAsync("LoginPage");
                    return null;
                }
                // This is an exact, case-sensitive comparison. Any other role, including "student"
                // in lowercase or null, takes the grade/department/situation branch.
                if (RoleUser == "Student")
                {
                    Lib1 = "Speciality";
                    Opt = LParmUser[0].Opt;
                    Lib2 = "Level";
                    Niveau = LParmUser[0].Niveau;
                    Lib3 = "Group";
                    CodeClasse = LParmUser[0].CodeClasse;
                }
                else
                {
                    Lib1 = "Grade";
                    Opt = LParmUser[0].Grade;// code libellé grade
                    Lib2 = "Département";
                    Niveau = LParmUser[0].Dpt;// code libellé département
                    Lib3 = "Situation";
                    CodeClasse = LParmUser[0].Situation;

                }

                // Only the first record is read; any further records in the list are ignored.
                LibInstitut = LParmUser[0].LibInstitut;
                Username = LParmUser[0].Username;
                CIN = LParmUser[0].CIN;
                Email = LParmUser[0].Email;
                Matricule = LParmUser[0].Matricule;
                // Session values in Settings change only when viewing one's own profile, so
                // looking at another user leaves the signed-in context intact.
                if (Settings.UserName == User)
                {
                    Settings.NSes = LParmUser[0].NumSess;
                    Settings.TypeEtbls = LParmUser[0].TypeEtbls;
                    Settings.AliasIns = LParmUser[0].AliasInstitut;
                    Settings.CDClasse = LParmUser[0].CodeClasse;
                }


                // The cached photo is the file "<User>.jpg" ('/' made '-') in the app data
                // directory. When there is none, AfficheIMG is set to null so a photo from a
                // previously shown profile does not stay on screen.
                if (await PCLHelper.IsFileExist(User.Replace('/', '-') + ".jpg", FileSystem.Current.AppDataDirectory))
                {
                    AfficheIMG = await PCLHelper.LoadImageV2(null, User.Replace('/', '-') + ".jpg", FileSystem.Current.AppDataDirectory);
                }
                else
                {
                    AfficheIMG = null;
                }
                // A null or empty email shows the notice; otherwise the old notice is cleared.
                if (String.IsNullOrEmpty(LParmUser[0].Email))
                    Message = "Your profile does not mention an email address, please contact the administration to update your email";
                else
                    Message = "";
                return LParmUser;
            }
            catch (Exception ex)
            {
                // Unlike the two earlier failure paths, this one also clears Settings.UserName
                // before navigating to LoginPage.
                IsBusy = false;
                await Application.Current.MainPage.DisplayAlert("Attention", "Error...", "OK");
                Settings.UserName = null;
                await Shell.Current.GoToAsync("LoginPage");
                return null;
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Property names are passed as literal strings, so renaming a property means updating its
        /// string too. Without subscribers the event is simply not raised.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Shows a fixed title and text with an empty data dictionary.
        /// </summary>
        void ShowNotification()
        {
            localNotificationsService.ShowNotification(
                 "Local Notification", // Title
                 "This a local notification", // Text
                 new Dictionary<string, string>()); // Data
        }

        /// <summary>
        /// Each read builds a new Command that downloads the photo for the current Matricule and
        /// caches it on disk.
        /// </summary>
        public ICommand ShowPhotoCommand
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        IsBusy = true;
                        // If Matricule is null, string concatenation leaves the query value empty.
                        string uri = Constants.BaseApiAddress + "api/Account/UserPhoto?Matricule=" + Matricule;
                        var accessToken = Settings.AccessToken;
                        var photo = await _apiServices.GetImageByteArray(accessToken, uri);

                        if (photo != null && photo.Count > 0)
                        {
                            // The same "Error" marker as in Charger means the session has expired.
                            // This path resets IsBusy itself because it returns before the shared
                            // reset at the end.
                            if (photo[0].Username == "Error")
                            {
                                await App.Current.MainPage.DisplayAlert("Erreur Login", "Temps de connexion déppassé, Veuillez se reconnecter (Login)!", "OK");
                                IsBusy = false;
                                return;
                            }
                            // ProfilePicture is expected to be base64 text. Invalid text throws a
                            // FormatException, which lands in the catch below.
                            byte[] txtbyte = Convert.FromBase64String(photo[0].ProfilePicture);
                            AfficheIMG = txtbyte;
                            // The file is named after the returned record's Username, not the
                            // requested profile, so Charger finds it only when that name matches
                            // after '/' becomes '-'. For example, "ab/12" is saved as "ab-12.jpg".
                            await PCLHelper.SaveImage(AfficheIMG, photo[0].Username.Replace('/', '-') + ".jpg", FileSystem.Current.AppDataDirectory);
                        }
                        else
                            await App.Current.MainPage.DisplayAlert("<<->>.", "Ce profil ne posséde pas de photo.", "OK");

                    }
                    catch (Exception ex)
                    {
                        await App.Current.MainPage.DisplayAlert("Error", "Could not get image, please try again", "OK");
                    }
                    // Runs after both the try and the catch, so every path except the early
                    // "Error" return ends here.
                    IsBusy = false;
                });

            }
        }


        /// <summary>
        /// Lets the user pick an existing photo. It is gated on IsCaptureSupported, so devices
        /// without capture support get an alert instead.
        /// </summary>
        public ICommand PickPhoto
        {
            get
            {
                return new Command(async () =>
                {
                    try
                    {
                        if (MediaPicker.Default.IsCaptureSupported)
                        {
                            var photo = await MediaPicker.Default.PickPhotoAsync();
                            // Cancelling the picker returns before IsBusy or Message are touched.
                            if (photo == null)
                                return;

                            IsBusy = true;
                            Message = "";
                            // The picked file is copied into the cache directory under its own
                            // file name.
                            string localFilePath = Path.Combine(FileSystem.CacheDirectory, photo.FileName);
                            using (var sourceStream = await photo.OpenReadAsync())
                            using (var localFileStream = File.OpenWrite(localFilePath))
                            using (var sr = new MemoryStream())
                            {

                                // The source stream is read twice: first into memory for
                                // AfficheIMG, then again into the cache file. The rewind in
                                // between is needed because the first copy leaves the position at
                                // the end; without it the cache file would receive no bytes.
                                sourceStream.CopyTo(sr);
                                sourceStream.Position = 0;
                                sourceStream.CopyTo(localFileStream);
                                AfficheIMG = sr.ToArray();
                                // The bytes are cached under the signed-in user's name from
                                // Settings, not the displayed profile's, so Charger shows this
                                // photo only on one's own profile.
                                await PCLHelper.SaveImage(AfficheIMG, Settings.UserName.Replace('/', '-') + ".jpg", FileSystem.Current.AppDataDirectory);
                                filePath = photo.FullPath;
                                // Matricule, CIN and Settings.Role must be non-null here, or
                                // TrimEnd throws and the catch shows the generic error. TrimEnd
                                // removes only trailing spaces, so "A12  " becomes "A12".
                                RegisterBindingModel userModel = new RegisterBindingModel()
                                {
                                    Username = Matricule.TrimEnd(),
                                    CIN = CIN.TrimEnd(),
                                    Email = Email,
                                    Role = Settings.Role.TrimEnd(),
                                    IdDevice = CrossDeviceInfo.Current.Id
                                };
                                // The upload sends the selected photo itself along with the model,
                                // not the cached copy.
                                var result = await _apiServices.UpdateUserAsync(userModel, photo);
                                IsBusy = false;
                                // Only the exact status "Success" counts as success; any other
                                // status shows the server's own message.
                                if (result.Status == "Success")
                                    Message = "Update Success";
                                else
                                    Message = result.Message;

                            }
                        }
                        else
                            await Shell.Current.DisplayAlert("No Suported", "Your device does currently support this functionality", "OK");

                    }
                    catch (Exception ex)
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", "Could not get image, please try again", "OK");
                    }
                    // Resets the busy flag on the success, unsupported and exception paths alike.
                    IsBusy = false;
                }
                );

            }
        }
        /// <summary>
        /// Same flow as PickPhoto, but it captures a new photo with the camera. Message is cleared
        /// even when the capture is cancelled.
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

                            var photo = await MediaPicker.Default.CapturePhotoAsync();
                            Message = "";

                            if (photo != null)
                            {
                                IsBusy = true;
                                string localFilePath = Path.Combine(FileSystem.CacheDirectory, photo.FileName);
                                using (var sourceStream = await photo.OpenReadAsync())
                                using (var localFileStream = File.OpenWrite(localFilePath))
                                using (var sr = new MemoryStream())
                                {
                                    sourceStream.CopyTo(sr);

                                    // The rewind serves the same purpose as in PickPhoto: without
                                    // it the second copy would write nothing to the cache file.
                                    sourceStream.Position = 0;
                                    sourceStream.CopyTo(localFileStream);
                                    AfficheIMG = sr.ToArray();
                                    // This photo is also cached under the signed-in user's name
                                    // from Settings.
                                    await PCLHelper.SaveImage(AfficheIMG, Settings.UserName.Replace('/', '-') + ".jpg", FileSystem.Current.AppDataDirectory);


                                    filePath = photo.FullPath;
                                    RegisterBindingModel userModel = new RegisterBindingModel()
                                    {
                                        Username = Matricule.TrimEnd(),
                                        CIN = CIN.TrimEnd(),
                                        Email = Email,
                                        Role = Settings.Role.TrimEnd(),
                                        IdDevice = CrossDeviceInfo.Current.Id
                                    };
                                    var result = await _apiServices.UpdateUserAsync(userModel, photo);
                                    IsBusy = false;
                                    if (result.Status == "Success")
                                        Message = "Update Success";
                                    else
                                        Message = result.Message;

                                }
                            }
                        }
                        else
                            await Shell.Current.DisplayAlert("No Suported", "Your device does currently support this functionality", "OK");
                        // Reached after a success, a cancelled capture or the unsupported alert;
                        // the catch below resets the flag on its own.
                        IsBusy = false;
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        await Application.Current.MainPage.DisplayAlert("Error", "Could not get image, please try again", "OK");
                    }

                }
                );
            }
        }
    }
}
