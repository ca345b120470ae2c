/*
 * Shows the exam timetable PDF of the class in Settings.CDClasse, rebuilding its address each time
 * the page appears.
 */
using EvraBex.Helpers;

namespace EvraBex.Views;

public partial class CalenExam : ContentPage
{
    public CalenExam()
    {
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Document.IsPDF = true;
        Document.Uri = $"{Constants.BaseApiAddress}api/Docs/CalenExam?CodeClasse={Uri.EscapeDataString(Settings.CDClasse)}";
    }
}
