/*
 * Code-behind that only loads the page's XAML layout; no logic here.
 */
namespace EvraBex.Views;

public partial class RegisterPhoto : ContentPage
{
    public RegisterPhoto()
    {
        InitializeComponent();
    }
}
