/*
 * Page code-behind that loads its XAML layout and opens a new login page when logout is clicked.
 */
using EvraBex.ViewModels;
namespace EvraBex.Views;

public partial class ResultatDec : ContentPage
{
	public ResultatDec()
	{
		InitializeComponent();
	}
    async void LogoutMenuItem_Clicked(System.Object sender, System.EventArgs e)
    {
        // PushAsync stacks the login page on top of this one instead of replacing it.
        await Navigation.PushAsync(new LoginPage());
    }
}
