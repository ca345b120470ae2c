using EvraBex.Helpers;

namespace EvraBex.Views;

/// <summary>
/// The year bulletin of the student in the query, else of the signed-in user.
/// </summary>
[QueryProperty(nameof(Matricule), nameof(Matricule))]
[QueryProperty(nameof(Role), nameof(Role))]
public partial class BL : ContentPage
{
    public string Matricule { get; set; }
    public string Role { get; set; }

    public BL()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Document.IsPDF = true;
        Document.Uri = $"{Constants.BaseApiAddress}api/Docs/BL?Matricule={Uri.EscapeDataString(Matricule ?? Settings.UserName)}&Role={Role ?? Settings.Role}";
    }
}
