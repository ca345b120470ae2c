/*
 * Gives the About page its title and a command that opens the school website in the device's
 * browser when invoked.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
namespace EvraBex.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "About";
            OpenWebCommand = new Command(async () => await Browser.OpenAsync("http://www.school.example/"));
        }

        public ICommand OpenWebCommand { get; }
    }
}
