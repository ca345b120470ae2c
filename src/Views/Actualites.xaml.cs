/*
 * Shows the news document for Settings.UserName as Matricule, rebuilding its API address each time
 * the page appears.
 */
using EvraBex.Helpers;

namespace EvraBex.Views;

public partial class Actualites : ContentPage
{
    public Actualites()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Document.Uri = $"{Constants.BaseApiAddress}api/Docs/Actualites?Matricule={Uri.EscapeDataString(Settings.UserName)}";
    }
}
