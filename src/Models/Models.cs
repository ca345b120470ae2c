/*
 * Data shapes exchanged with the school's API. ApiServices deserializes each query's JSON array
 * into a list of one of these with Newtonsoft.Json, and sends RegisterBindingModel as multipart
 * form fields, so property names are the wire names. Newtonsoft matches JSON keys to them ignoring
 * case, and a renamed property silently stays at its default.
 */
namespace EvraBex.Models
{
    /// <summary>
    /// One course line of a transcript from ApiServices.GetTrancript; the double fields carry
    /// credit counts and GPA figures as the server computes them.
    /// </summary>
    public class Transcript
    {
        /// <summary>The row's semester as shown in the history list ("S1").</summary>
        public string Key { get; set; }
        public string Matricule { get; set; }
        public string NmPm { get; set; }
        public string AnnUniv { get; set; }
        public string Semestre { get; set; }
        public string CodeMat { get; set; }
        /// <summary>
        /// The accented name must match the JSON key apart from case; the same spelling recurs in
        /// InsPdgModel, NoteModel, PLEModel and ResultatMat.
        /// </summary>
        public string Matière { get; set; }
        public string TypeIns { get; set; }
        public double Credit { get; set; }
        public string Grade { get; set; }
        public double ErndCrdMat { get; set; }
        public double RegistredCrd { get; set; }
        public double TErndCrd { get; set; }
        public double TCumRegistredCrd { get; set; }
        public double TCumErndCrd { get; set; }
        public double SemesterGPA { get; set; }
        public double CumGPA { get; set; }
        public double AcdYGPA { get; set; }
        public string Dec { get; set; }
    }

    public class InsAdmModel
    {
        public string Matricule { get; set; }
        public string AnnUniv { get; set; }
        public string LibInstitut { get; set; }
        public string Opt { get; set; }
        public string Niveau { get; set; }
        public string CodeClasse { get; set; }
        public string DateIns { get; set; }
        public string Situation { get; set; }
    }

    public class InsPdgModel
    {
        public string AnnUniv { get; set; }
        public string Semestre { get; set; }
        public string CodeMat { get; set; }
        public string Matière { get; set; }
        public double Coef { get; set; }
        public string TypeIns { get; set; }
    }

    /// <summary>
    /// One course grade line of a session, from ApiServices.GetNotes.
    /// </summary>
    public class NoteModel
    {
        public string CodeMat { get; set; }
        public string Matière { get; set; }
        public string Session { get; set; }
        /// <summary>
        /// Nullable, so a grade the server sends as null or omits stays null instead of becoming 0.
        /// </summary>
        public double? NoteDS { get; set; }
        public double? NoteExam { get; set; }
        public double? Moyenne { get; set; }
    }

    public class DecModel
    {
        public string AnnUniv { get; set; }
        public string Niveau { get; set; }
        public double MoyGenPA { get; set; }
        public string DecSesPrin { get; set; }
        public double MoyGenA { get; set; }
        public string DecFinale { get; set; }
    }

    /// <summary>
    /// Answer shape of both GetSearchEtd and GetListEtd.
    /// </summary>
    public class SearchEtdModel
    {
        public string Matricule { get; set; }
        public string NMPM { get; set; }
        public string CodeClasse { get; set; }
    }

    public class ParamTeacherModel
    {
        public string Matricule { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
    }

    /// <summary>
    /// Profile from GetUserInfo; GetImageByteArray deserializes into it too, and ProfilePicture
    /// arrives as a string, not bytes.
    /// </summary>
    public class ParamUserModel
    {
        public string Matricule { get; set; }
        public string Username { get; set; }
        public string CIN { get; set; }
        public string Email { get; set; }
        public string LibInstitut { get; set; }
        public string AliasInstitut { get; set; }
        public string TypeEtbls { get; set; }
        public string NumSess { get; set; }
        public string Opt { get; set; }
        public string Niveau { get; set; }
        public string CodeClasse { get; set; }
        public string Grade { get; set; }
        public string Dpt { get; set; }
        public string Situation { get; set; }
        public string ProfilePicture { get; set; }
    }

    public class ClasseModel
    {
        public string CodeClasse { get; set; }
        public string OtionCL { get; set; }
        public string Niv { get; set; }
    }

    public class PLEModel
    {
        public string CodeMat { get; set; }
        public string Matière { get; set; }
        public string Opt { get; set; }
        public string Niveau { get; set; }
        public string Semestre { get; set; }
        public double Coef { get; set; }
        public double Credit { get; set; }
    }

    /// <summary>
    /// ApiServices.SendUser reflects over these properties: each non-null one becomes a form field
    /// of the same name, so a property added here is sent too.
    /// </summary>
    public class RegisterBindingModel
    {
        public string Username { get; set; }
        public string CIN { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Role { get; set; }
        public string IdDevice { get; set; }
        /// <summary>
        /// A non-nullable DateTime is always sent; left unset it goes as "0001-01-01".
        /// </summary>
        public DateTime DateNais { get; set; }
    }

    /// <summary>
    /// Result of register and update; when the body deserializes to null, SendUser substitutes
    /// Status "Error" with the HTTP reason phrase.
    /// </summary>
    public class ResponseModel
    {
        public string Status { get; set; }
        public string Message { get; set; }
    }
}
