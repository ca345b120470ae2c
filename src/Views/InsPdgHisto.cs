namespace EvraBex.Views;

/// <summary>
/// The InsPdg page, its button loading the course registrations of every session.
/// </summary>
public class InsPdgHisto : InsPdg
{
    public InsPdgHisto()
    {
        this.GetVisualTreeDescendants().OfType<Button>().First().SetBinding(Button.CommandProperty, "Get_InsPdgHisto");
    }
}
