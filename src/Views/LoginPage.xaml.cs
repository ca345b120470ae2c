/*
 * Login page code-behind; its register button navigates to the Shell route "RegisterPhoto".
 */
namespace EvraBex.Views;

public partial class LoginPage : ContentPage
{
    public LoginPage()
    {
        InitializeComponent();
    }

    async void Register_Clicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("RegisterPhoto");
    }
}
