/*
 * Page whose logout menu item pushes a new LoginPage onto the navigation stack.
 */
namespace EvraBex.Views;

public partial class ListEtdParMat : ContentPage
{
    public ListEtdParMat()
    {
        InitializeComponent();
    }

    async void LogoutMenuItem_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new LoginPage());
    }
}
