/*
 * Every server call of the app goes through here: Query builds a GET address with escaped
 * parameters, GetList sends it with an optional bearer token and deserializes the JSON, and
 * account calls post forms or multipart content. LoginAsync is the only method writing Settings,
 * and UpdateUserAsync the only one reading its token from there. Network failures are not caught
 * and reach the caller as exceptions.
 */
using System.Net.Http.Headers;
using EvraBex.Helpers;
using EvraBex.Models;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Media.Abstractions;

namespace EvraBex.Services
{
    /// <summary>
    /// Client of the school's REST API at Constants.BaseApiAddress. Queries answer a JSON array of
    /// the model; any non-success answer gives null.
    /// </summary>
    public class ApiServices
    {
        /// <summary>
        /// One client shared by all instances; its default headers stay untouched and each request
        /// carries its own Authorization, so calls with different tokens don't mix.
        /// </summary>
        static readonly HttpClient Client = new HttpClient();

        static HttpRequestMessage Request(HttpMethod method, string uri, string token)
        {
            var request = new HttpRequestMessage(method, uri);
            // A null token, as RegisterUserAsync passes, sends no Authorization header at all.
            if (token != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return request;
        }

        static async Task<List<T>> GetList<T>(string token, string uri)
        {
            var response = await Client.SendAsync(Request(HttpMethod.Get, uri, token));
            // A non-success status yields null rather than an empty list, so "failed" differs from
            // "no rows".
            if (!response.IsSuccessStatusCode)
                return null;
            return JsonConvert.DeserializeObject<List<T>>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Appends path and parameters straight onto BaseApiAddress; e.g. "api/Etudiant/HistoDec"
        /// with ("Matricule", "A 1") gives BaseApiAddress +
        /// "api/Etudiant/HistoDec?Matricule=A%201". Convert.ToString turns null into "", so unused
        /// parameters still go out as "Name=".
        /// </summary>
        static Task<List<T>> Query<T>(string token, string path, params (string Name, object Value)[] args) =>
            GetList<T>(token, Constants.BaseApiAddress + path + "?" + string.Join("&",
                args.Select(a => a.Name + "=" + Uri.EscapeDataString(Convert.ToString(a.Value) ?? ""))));

        /// <summary>
        /// Returns the access token, or "Error: " and the server's reason. Role and TypeEtbls of
        /// the answer are stored in Settings.
        /// </summary>
        public async Task<string> LoginAsync(string username, string password, string IdDevice, string VersionApp)
        {
            // The OAuth2 password grant, with device id and app version as extra form fields.
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["grant_type"] = "password",
                ["username"] = username,
                ["password"] = password,
                ["IdDevice"] = IdDevice,
                ["VersionApp"] = VersionApp,
            });
            var response = await Client.PostAsync(Constants.BaseApiAddress + "Token", form);
            // Parsed before the status check because the failure reason is in the same JSON; a
            // body that isn't a JSON object makes JObject.Parse throw.
            var json = JObject.Parse(await response.Content.ReadAsStringAsync());
            // E.g. error_description "invalid" gives "Error: invalid"; a missing field casts to
            // null and gives just "Error: ".
            if (!response.IsSuccessStatusCode)
                return "Error: " + (string)json["error_description"];
            // Only a successful login gets here; the returned token itself isn't stored, yet
            // UpdateUserAsync reads Settings.AccessToken.
            Settings.Role = (string)json["Role"];
            Settings.TypeEtbls = (string)json["TypeEtbls"];
            return (string)json["access_token"];
        }

        static async Task<ResponseModel> SendUser(string path, string token, RegisterBindingModel model, Stream photo)
        {
            var content = new MultipartFormDataContent();
            // Each non-null property becomes a text field named after it; a DateTime is written as
            // yyyy-MM-dd, e.g. 5 March 2001 as "2001-03-05".
            foreach (var property in typeof(RegisterBindingModel).GetProperties())
            {
                var value = property.GetValue(model);
                if (value != null)
                    content.Add(new StringContent(value is DateTime date ? date.ToString("yyyy-MM-dd") : value.ToString()), property.Name);
            }
            // The photo goes under field "photo", named Username + ".jpg" whatever its real
            // format.
            if (photo != null)
                content.Add(new StreamContent(photo), "photo", model.Username + ".jpg");
            var request = Request(HttpMethod.Post, Constants.BaseApiAddress + path, token);
            request.Content = content;
            var response = await Client.SendAsync(request);
            // Parsed whatever the status, so a server error with a JSON body comes back as that
            // ResponseModel; only a null result, e.g. from an empty body, falls back to "Error".
            return JsonConvert.DeserializeObject<ResponseModel>(await response.Content.ReadAsStringAsync())
                ?? new ResponseModel { Status = "Error", Message = response.ReasonPhrase };
        }

        /// <summary>
        /// Registration sends no token; Plugin.Media's MediaFile supplies the photo stream.
        /// </summary>
        public Task<ResponseModel> RegisterUserAsync(RegisterBindingModel model, MediaFile file) =>
            SendUser("api/Account/Register", null, model, file?.GetStream());

        /// <summary>
        /// The picked file is opened before the call, and the token comes from
        /// Settings.AccessToken.
        /// </summary>
        public async Task<ResponseModel> UpdateUserAsync(RegisterBindingModel model, FileResult file) =>
            await SendUser("api/Account/Update", Settings.AccessToken, model, file == null ? null : await file.OpenReadAsync());

        public async Task<bool> SendMailResetPWAsync(string Matricule)
        {
            // Only the status is returned; Uri.EscapeDataString throws on a null Matricule before
            // any request.
            var response = await Client.PostAsync(Constants.BaseApiAddress + "api/Account/SendMailResetPW?Matricule=" + Uri.EscapeDataString(Matricule), null);
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> ResetPWAsync(string Password, string TokenEmail, string Matricule)
        {
            // Field names come from nameof of the parameters, so renaming a parameter renames what
            // the server receives; the same holds for every Query call below.
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                [nameof(Password)] = Password,
                [nameof(TokenEmail)] = TokenEmail,
                [nameof(Matricule)] = Matricule,
            });
            var response = await Client.PostAsync(Constants.BaseApiAddress + "api/Account/ResetPW", form);
            return response.IsSuccessStatusCode;
        }

        public Task<List<ParamUserModel>> GetUserInfo(string token, string Matricule, string Role) =>
            Query<ParamUserModel>(token, "api/Account/UserInfo", (nameof(Matricule), Matricule), (nameof(Role), Role));

        /// <summary>
        /// Unlike the others, uri is used as given: nothing is prefixed or escaped.
        /// </summary>
        public Task<List<ParamUserModel>> GetImageByteArray(string token, string uri) => GetList<ParamUserModel>(token, uri);

        public Task<List<InsAdmModel>> GetInsAdm(string token, string Matricule, string NSes, string TypeEtbls) =>
            Query<InsAdmModel>(token, "api/Etudiant/InsAdm", (nameof(Matricule), Matricule), (nameof(NSes), NSes), (nameof(TypeEtbls), TypeEtbls));

        public Task<List<InsPdgModel>> GetInsPdg(string token, string Matricule, string NSes, string Mode) =>
            Query<InsPdgModel>(token, "api/Etudiant/InsPdg", (nameof(Matricule), Matricule), (nameof(NSes), NSes), (nameof(Mode), Mode));

        public Task<List<NoteModel>> GetNotes(string token, string Matricule, string NSes, string Session) =>
            Query<NoteModel>(token, "api/Etudiant/Notes", (nameof(Matricule), Matricule), (nameof(NSes), NSes), (nameof(Session), Session));

        /// <summary>
        /// The int Mode is formatted by Convert.ToString, e.g. 2 as "Mode=2"; all eight parameters
        /// are always sent, empty when null.
        /// </summary>
        public Task<List<ResultatMat>> GetResultatMat(int Mode, string token, string Matricule, string Opt, string Niv, string CodeClasse, string CodeMat, string NSes, string Semestre) =>
            Query<ResultatMat>(token, "api/Etudiant/ResultatMat", (nameof(Mode), Mode), (nameof(Matricule), Matricule), (nameof(Opt), Opt), (nameof(Niv), Niv),
                (nameof(CodeClasse), CodeClasse), (nameof(CodeMat), CodeMat), (nameof(NSes), NSes), (nameof(Semestre), Semestre));

        public Task<List<DecModel>> GetResultatDec(string token, string Matricule, string NSes) =>
            Query<DecModel>(token, "api/Etudiant/ResultatDec", (nameof(Matricule), Matricule), (nameof(NSes), NSes));

        public Task<List<DecModel>> GetHistoDec(string token, string Matricule) =>
            Query<DecModel>(token, "api/Etudiant/HistoDec", (nameof(Matricule), Matricule));

        public Task<List<Transcript>> GetTrancript(string token, string Matricule, string NSes, string Semestre) =>
            Query<Transcript>(token, "api/Etudiant/Transcript", (nameof(Matricule), Matricule), (nameof(NSes), NSes), (nameof(Semestre), Semestre));

        public Task<List<SearchEtdModel>> GetSearchEtd(string token, string Matricule, string Nom) =>
            Query<SearchEtdModel>(token, "api/Etudiant/SearchEtd", (nameof(Matricule), Matricule), (nameof(Nom), Nom));

        public Task<List<SearchEtdModel>> GetListEtd(string token, int Mode, string CodeClasse) =>
            Query<SearchEtdModel>(token, "api/Etudiant/ListEtd", (nameof(Mode), Mode), (nameof(CodeClasse), CodeClasse));

        public Task<List<ParamTeacherModel>> SearchProf(string token, string Nom, string Prenom) =>
            Query<ParamTeacherModel>(token, "api/Prof/SearchProf", (nameof(Nom), Nom), (nameof(Prenom), Prenom));

        public Task<List<ClasseModel>> GetListCL(string token, int Mode, string Opt, string Niv, string Semestre) =>
            Query<ClasseModel>(token, "api/Scolarite/ListCL", (nameof(Mode), Mode), (nameof(Opt), Opt), (nameof(Niv), Niv), (nameof(Semestre), Semestre));

        public Task<List<PLEModel>> GetPLE(string token, int Mode, string Opt, string Niv, string Semestre, string CodeClasse) =>
            Query<PLEModel>(token, "api/Scolarite/PLE", (nameof(Mode), Mode), (nameof(Opt), Opt), (nameof(Niv), Niv), (nameof(Semestre), Semestre), (nameof(CodeClasse), CodeClasse));

        /// <summary>
        /// Expects a JSON array of plain strings.
        /// </summary>
        public Task<List<string>> GetOptions(string token, string Mode) =>
            Query<string>(token, "api/Scolarite/Options", (nameof(Mode), Mode));
    }
}
