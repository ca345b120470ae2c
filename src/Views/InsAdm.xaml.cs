namespace EvraBex.Views;

public partial class InsAdm : ContentPage
{
    public InsAdm()
    {
        InitializeComponent();
    }

    async void LogoutMenuItem_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new LoginPage());
    }
}

/// <summary>
/// The registrations page of menu mode 2: the same page as InsAdm.
/// </summary>
public class InsAdmV2 : InsAdm
{
}
