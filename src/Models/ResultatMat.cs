namespace EvraBex
{
    /// <summary>
    /// A course result; kept in namespace EvraBex because the page Views/ResultatMat has the same
    /// name.
    /// </summary>
    public class ResultatMat
    {
        public string Matricule { get; set; }
        public string NmPm { get; set; }
        public string CodeClasse { get; set; }
        public string Semestre { get; set; }
        public string CodeMat { get; set; }
        public string Matière { get; set; }
        public string TypeIns { get; set; }
        public double Coef { get; set; }
        public double Moyenne { get; set; }
        public string Grade { get; set; }
    }
}
