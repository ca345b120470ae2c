using EvraBex.Abstract;
using EvraBex.Helpers;

namespace EvraBex.Views;

/// <summary>
/// The timetable of the class or the teacher that AppViewModel.SelectEmploi handed on.
/// </summary>
public partial class Emploi : ContentPage
{
    public Emploi()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        var shared = ServiceHelper.GetService<ISharedService>();
        var type = (string)shared.GetValue("TypeEmploi");
        var code = (string)shared.GetValue(type == "ProfSes" ? "SelectedProf" : "SelectedClasse");
        Document.IsPDF = true;
        Document.Uri = $"{Constants.BaseApiAddress}api/Docs/Emploi?TypeEmploi={type}&Code={Uri.EscapeDataString(code ?? "")}";
    }
}
