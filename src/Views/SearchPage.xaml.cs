/*
 * Constructs a MAUI content page, loading its XAML layout compiled at build time.
 */
namespace EvraBex.Views;

using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SearchPage : ContentPage
{
	public SearchPage()
	{
		InitializeComponent();
	}
}
