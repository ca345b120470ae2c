/*
 * Page whose logout menu item pushes a login page onto the navigation stack.
 */
using EvraBex.ViewModels;
namespace EvraBex.Views;

public partial class ResultatHisto : ContentPage
{
    public ResultatHisto()
	{
		InitializeComponent();
	}
    async void LogoutMenuItem_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new LoginPage());
    }
}
