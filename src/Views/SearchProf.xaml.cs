/*
 * Code-behind for a MAUI page; its constructor only loads the XAML-defined layout.
 */
using EvraBex.ViewModels;
using Microsoft.Maui.Controls;

namespace EvraBex.Views;

public partial class SearchProf : ContentPage
{
	public SearchProf()
	{
		InitializeComponent();
	}
}
