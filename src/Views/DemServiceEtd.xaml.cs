/*
 * Shows the student-services document for Settings.UserName, its API address rebuilt every time
 * the page appears.
 */
using EvraBex.Helpers;

namespace EvraBex.Views;

public partial class DemServiceEtd : ContentPage
{
    public DemServiceEtd()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Document.Uri = $"{Constants.BaseApiAddress}api/Docs/DemServiceEtd?Matricule={Uri.EscapeDataString(Settings.UserName)}";
    }
}
