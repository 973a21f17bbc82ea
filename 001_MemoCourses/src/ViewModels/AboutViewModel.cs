using System;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace MemoCourses.ViewModels
{
    /// <summary>
    /// About screen: its two buttons open the app's store page and the publisher's web site in the
    /// browser.
    /// </summary>
    public class AboutViewModel
    {
        public ICommand OpenGooglePlayCommand { get; }
        public ICommand OpenWebCommand { get; }

        public AboutViewModel()
        {
            OpenGooglePlayCommand = new Command(async () => await Browser.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=com.TorroTo.memocourses")));
            OpenWebCommand = new Command(async () => await Browser.OpenAsync(new Uri("https://www.editor.example")));
        }
    }
}
