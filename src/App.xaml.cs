/*
 * Loads the app's XAML markup, then shows an AppShell as the root page.
 */
namespace EvraBex
{
    public partial class App : Application
    {
        public App()
        {
            // Runs first, so XAML-defined resources exist before the shell is built.
            InitializeComponent();

            MainPage = new AppShell();
        }
    }
}
