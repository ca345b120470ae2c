/*
 * Grades page, plus a control-session variant reusing its XAML with the first button rebound to
 * another command.
 */
namespace EvraBex.Views;

public partial class NotesEtdV2 : ContentPage
{
    public NotesEtdV2()
    {
        InitializeComponent();
    }

    async void LogoutMenuItem_Clicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new LoginPage());
    }
}

/// <summary>
/// The grades page of the control session.
/// </summary>
public class NotesEtdSesc : NotesEtdV2
{
    public NotesEtdSesc()
    {
        // Replaces the XAML binding of the first Button; First() throws if the layout holds none.
        this.GetVisualTreeDescendants().OfType<Button>().First().SetBinding(Button.CommandProperty, "Get_NotesCommand2");
    }
}
